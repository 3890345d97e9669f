/*
 * Drives gameplay components with scripts, condition variables, elapsed time and simulated input,
 * then checks positions, sorting, audio volumes, alphas and scene changes. GameTest supplies the
 * scene building: components are added with their fields set by name from alternating name and
 * value arguments, and Make keeps the object inactive until those fields are set, so the component
 * wakes with them. Run wraps commands in a one-page map event whose names are bound to objects.
 * Eval assigns variables and Holds reads conditions, so most tests set a condition, step time with
 * Frames or Seconds (60 frames a second) and check the reaction. Scripts that end with an eval use
 * its variable to show that the commands before it have finished.
 */
using System.Linq;
using Coffee.UIExtensions;
using Game.Abilities;
using Game.Audio;
using Game.Effects.PostProcessing;
using Game.Effects.Text;
using Game.Gameplay;
using Game.UI;
using Game.Utilities;
using InControl;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Scene building shared by the gameplay and utility tests: objects with fields set, scripts run, input given.</summary>
    public abstract class GameTest : EngineTest
    {
        /// <summary>Adds (or takes) a component of the object and sets its fields, given as pairs of name and value.</summary>
        protected static T On<T>(GameObject go, params object[] fields) where T : Component => With(go.GetComponent<T>() ?? go.AddComponent<T>(), fields);

        protected static T Entry<T>(params object[] fields) where T : new() => With(new T(), fields);

        /// <summary>
        /// Fields alternate name and value: index i is a name and i + 1 its value, each assigned by
        /// name in order; the target is returned so calls can be chained.
        /// </summary>
        protected static T With<T>(T target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
            {
                Set(target, (string)fields[i], fields[i + 1]);
            }
            return target;
        }

        /// <summary>A new object with the component, woken once its fields are set.</summary>
        protected static T Make<T>(string name, params object[] fields) where T : Component
        {
            // Activating only after the fields are set means Awake and OnEnable see the configured
            // values rather than the defaults.
            var go = Inactive(name);
            var component = On<T>(go, fields);
            go.SetActive(true);
            return component;
        }

        protected static GameObject Inactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        protected static T New<T>(Component parent = null) where T : Component
        {
            var component = new GameObject(typeof(T).Name).AddComponent<T>();
            // Without a parent the null-conditional passes null, which leaves the object at the
            // scene root.
            component.transform.SetParent(parent?.transform);
            return component;
        }

        protected static UnityEvent Raise(System.Action action)
        {
            var e = new UnityEvent();
            // UnityEvent takes a UnityAction, a different delegate type from System.Action, so the
            // action is wrapped in a lambda.
            e.AddListener(() => action());
            return e;
        }

        /// <summary>Runs a one-page parallel map event script with the given bindings.</summary>
        protected static void Run(string commands, params (string name, Object value)[] bindings)
        {
            var mapEvent = new GameObject("event").AddComponent<MapEvent>();
            Set(mapEvent, "script", new TextAsset("<event><page parallel=''>" + commands + "</page></event>"));
            // The bindings map the names used as call targets in the commands, such as 'm' or 'e',
            // to the objects the script acts on.
            var dictionary = new BindingDictionary();
            foreach (var (name, value) in bindings)
            {
                dictionary[name] = value;
            }
            Set(mapEvent, "bindings", dictionary);
            mapEvent.Run();
        }

        protected static void Eval(string assignment) => ConditionParser.Parse(assignment).Evaluate();

        protected static bool Holds(string condition) => ConditionParser.ParseExpression(condition, false);

        /// <summary>
        /// Unity's Vector3 == compares approximately, so small float errors pass; on failure the
        /// message shows both vectors.
        /// </summary>
        protected static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, actual + " is not " + expected);

        /// <summary>
        /// Seconds are turned into frames at 60 a second and truncated: 1.5 gives 90 frames, 1.2
        /// gives 72 and 0.2 gives 12.
        /// </summary>
        protected static void Seconds(float seconds) => Frames((int)(seconds * 60));

        protected static Camera MainCamera()
        {
            // The MainCamera tag lets Camera.main find it, and z -10 places it in front of objects
            // at z 0.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        /// <summary>Presses and releases a button over two frames: the mouse's, or the given pad's Submit.</summary>
        protected static void Press(InputDevice pad = null)
        {
            // A pad press goes through the pad's Action1 button; without a pad the left mouse
            // button is used.
            System.Action<bool> set = pad != null ? pad.Action1.SetPressed : down => EngineLoop.SetMouseButton(0, down);
            set(true);
            // Holding for one frame and releasing for the next puts the down and up edges on
            // separate frames.
            Frames(1);
            set(false);
            Frames(1);
        }

        protected static InputDevice Pad()
        {
            var pad = new InputDevice("Pad");
            // Attaching makes the device known to InputManager, so presses on it reach the game.
            InputManager.AttachDevice(pad);
            return pad;
        }

        protected static Animator Animated(GameObject go, params (string state, float length)[] states)
        {
            var animator = On<Animator>(go);
            // Each clip gets the given name and length, so tests can check states by name and time
            // animations by their length.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = states.Select(s => new AnimationClip { name = s.state, length = s.length }).ToArray() };
            return animator;
        }
    }

    /// <summary>Gameplay pieces driven by their scripts, conditions and input.</summary>
    public class GameplayTests : GameTest
    {
        /// <summary>A monster on a path from (0,0) to (6,0) at 2 units a second, its pattern started by a script.</summary>
        static MonsterController Monster(string effect, bool pathHolds = true)
        {
            var body = new GameObject("body");
            // The body carries the animator with Watch_In, 1 s long, and Cough, 0.3 s long, plus
            // the light.
            Animated(body, ("Watch_In", 1f), ("Cough", 0.3f));
            On<AnimatorWrapper>(body);
            // Path conditions: S[20] lets the path run, S[21] starts a watch and S[22] a cough;
            // the second point at (6,0) runs the given effect.
            var path = new MonsterController.Path
            {
                Warp = true, Condition = "S[20]==1", WatchCondition = "S[21]==1", CoughCondition = "S[22]==1",
                Points = new[] { new MonsterController.HotSpot { WaitTime = 0 }, new MonsterController.HotSpot { Position = new Vector3(6, 0), Effect = effect, WaitTime = 0 } }
            };
            // The monster stays inactive until its controller and both handlers are set.
            var monster = Inactive("monster");
            On<CharacterMovementController>(monster);
            var controller = On<MonsterController>(monster, "animatorWrapper", body, "monsterLight", On<Light>(body), "MonsterSpeed", 2f, "Paths", new[] { path },
                "WatchHandler", Make<MonsterWatchHandler>("watch", "animatorWrapper", body, "Sounds", new AudioClip[0], "WatchInAnimation", "Watch_In"),
                "CoughHandler", Make<MonsterCoughHandler>("cough", "animatorWrapper", body, "CoughAnimation", "Cough", "StartCondition", "S[22]=0", "EndCondition", "V[21]=1"));
            monster.SetActive(true);
            // S[20] is set before the script starts, so it decides whether the path holds when the
            // pattern begins.
            Eval(pathHolds ? "S[20]=1" : "S[20]=0");
            Run("<call target='m' method='RunMonsterPattern'/>", ("m", monster));
            return controller;
        }

        [Fact]
        public void TheMonsterWalksItsPathAndFiresThePointEffectAtItsShareOfTheWay()
        {
            var monster = Monster("V[20]=1");
            // At 2 units a second, 1.5 s cover at most 3 units, so x is within 1 to 3 and the end
            // point's effect has not yet run; after 2.7 s in all x has passed 4 and V[20] is set.
            Seconds(1.5f);
            Assert.InRange(monster.transform.position.x, 1f, 3f);
            Assert.True(Holds("V[20]==0"));
            Seconds(1.2f);
            Assert.True(Holds("V[20]==1") && monster.transform.position.x > 4f);
        }

        [Fact]
        public void AMonsterStartedBeforeAnyPathHoldsWaitsThenEntersThePath()
        {
            var monster = Monster(null, pathHolds: false);
            // Moved off the path, to show that the monster stays put while no path condition
            // holds.
            monster.transform.position = new Vector3(-3, 0);
            Seconds(0.5f);
            Assert.Equal(-3f, monster.transform.position.x);
            Eval("S[20]=1");
            Seconds(1.5f);
            // In 1.5 s at 2 units a second a walk from -3 reaches at most 0, so x between 1 and 3
            // means the monster entered at the path's first point, x 0.
            Assert.InRange(monster.transform.position.x, 1f, 3f);
        }

        [Fact]
        public void TheMonsterStopsToWatchThePlayerWalkAndCoughsWhenItsConditionHolds()
        {
            // The Player tag is what the watch reacts to; the agent moves at 2 units a second.
            var agent = On<PolyNavAgent>(new GameObject("Lucy") { tag = "Player" }, "maxSpeed", 2f);
            var monster = Monster(null);
            var music = GlobalBehaviour<AudioManager>.Instance.CurrentPlayer.GetComponent<AudioSource>();
            Seconds(1);
            agent.SetDestination(new Vector2(4, 0));
            Eval("S[21]=1");
            Seconds(1);
            float stoppedAt = monster.transform.position.x;
            // While the monster watches, the current music falls to 0.2 and Watch_In, 1 s long, is
            // about half played.
            Assert.Equal(0.2f, music.volume, 1);
            Assert.InRange(((Component)monster.Animator).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 0.4f, 0.6f);
            Seconds(0.5f);
            // A further half second without moving shows that the monster stopped.
            Assert.Equal(stoppedAt, monster.transform.position.x);

            Eval("S[21]=0");
            Seconds(2.5f);
            // Once S[21] is cleared the music returns to full volume.
            Assert.Equal(1f, music.volume, 2);
            // The cough handler runs S[22]=0 as it starts and V[21]=1 as it ends, so after 3 s
            // both hold and the monster has walked on.
            Eval("S[22]=1");
            Seconds(3);
            Assert.True(Holds("V[21]==1 && S[22]==0") && monster.transform.position.x > stoppedAt);
        }

        [Fact]
        public void HoldingAnEndingIconChoosesItsSongAndTheOthersVanish()
        {
            var choice = Inactive("choice");
            var ending = Make<EndingChoice>("ending", "choiceTransform", choice, "Volume", New<PostProcessVolume>(), "Black", New<SpriteRenderer>(),
                "audioSource", New<AudioSource>(), "appearSound", new AudioInfo(), "pressingSound", new AudioInfo());
            // The icons carry songs 1 to 3; pressing one starts pressing with its song number and
            // releasing ends pressing.
            var icons = Enumerable.Range(1, 3).Select(song =>
            {
                var icon = New<RectTransform>(choice.transform).gameObject;
                On<Animator>(icon);
                On<Button>(icon);
                var graphics = New<RectTransform>();
                On<Animator>(graphics.gameObject);
                return On<EndingChoiceIcon>(icon, "group", On<CanvasGroup>(icon), "graphics", graphics, "particles", New<UIParticle>(), "song", new AudioInfo(),
                    "startPressing", Raise(() => ending.StartPressing(song)), "stopPressing", Raise(ending.EndPressing));
            }).ToArray();
            // The icons are assigned after they are built because their events refer to the ending
            // controller.
            Set(ending, "choices", icons);
            Run("<call target='e' method='StartChoice'/>", ("e", ending));
            Seconds(2);
            Assert.True(icons.All(i => i.Alpha == 1 && i.Interactable));

            // Presses the second icon, song 2, and never releases it.
            ExecuteEvents.Execute(icons[1].gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
            Seconds(2);
            // Trace: at 2 s CurrentSong is still 0 while the other icons are half faded; at 4 s it
            // is 2; at 6.5 s the choice is hidden, the chosen icon has scale 3 and the others
            // alpha 0.
            Assert.True(Holds("CurrentSong==0"));
            Assert.InRange(icons[0].Alpha, 0.4f, 0.6f);
            Seconds(2);
            Assert.True(Holds("CurrentSong==2"));
            Seconds(2.5f);
            Assert.False(choice.activeSelf);
            Assert.Equal((3f, 0f), (icons[1].transform.localScale.x, icons[0].Alpha));
        }

        [Fact]
        public void CreditsScrollFasterWhileHeldAndEndOnAWhiteFadeToTheNextScene()
        {
            var image = New<Image>();
            image.gameObject.AddComponent<Canvas>();
            // With FadeInOnEnter off the cover is not faded in on entry; the test expects it to
            // start nearly opaque and then fade out.
            On<BlackCover>(image.gameObject, "FadeInOnEnter", false);
            var canvas = New<CanvasScaler>();
            canvas.referenceResolution = new Vector2(1920, 300);
            var text = New<TextMeshProUGUI>(canvas);
            text.text = "Credits";
            var track = ScriptableObject.CreateInstance<MusicTrack>();
            // The credits run for the length of the track's 12-second clip.
            Set(track, "audioFile", new AudioClip { length = 12 });
            Eval("S[746]=1");
            Make<CreditsController>("credits", "creditsText", text, "goodEndingCondition", "0", "player", New<AudioSource>(),
                "track", track, "slowSpeed", 100f, "fastSpeed", 1000f, "targetScene", "TitleScreen");
            Frames(3);
            Assert.True(image.color.a > 0.9f && image.color.b == 1f);
            Seconds(2);
            Assert.Equal(0f, image.color.a);

            float slow = text.rectTransform.anchoredPosition.y;
            EngineLoop.SetMouseButton(0, true);
            Seconds(0.2f);
            EngineLoop.SetMouseButton(0, false);
            // A 0.2 s hold at the fast speed of 1000 moves the text about 200 units, against about
            // 20 at the slow speed, so 150 to 250 proves the hold took effect.
            Assert.InRange(text.rectTransform.anchoredPosition.y - slow, 150f, 250f);
            // About 10.25 s have passed so far, under the 12-second track, so the scene is still
            // Init; within 5 more seconds the credits end on a white cover and load TitleScreen.
            Seconds(8);
            Assert.Equal("Init", SceneManager.GetActiveScene().name);
            Assert.True(EngineLoop.StepUntil(() => SceneManager.GetActiveScene().name == "TitleScreen", 5f));
            Assert.Equal(Color.white, image.color);
        }

        /// <summary>
        /// A timeline asset with no content, so the director has something to play and pause.
        /// </summary>
        sealed class Reel : PlayableAsset
        {
            public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
        }

        [Fact]
        public void TheNightmareStopsAtEachSceneUntilSubmitAndThenWakesTheNextDay()
        {
            var director = New<PlayableDirector>();
            director.playableAsset = ScriptableObject.CreateInstance<Reel>();
            // With playOnAwake off, the director plays only when NightmareController starts it.
            director.playOnAwake = false;
            var players = new[] { On<MusicPlayer>(New<AudioSource>().gameObject), On<MusicPlayer>(New<AudioSource>().gameObject) };
            var tracks = new[] { ScriptableObject.CreateInstance<MusicTrack>(), ScriptableObject.CreateInstance<MusicTrack>() };
            // The scenes stop the timeline at 1, 2 and 3 s; the second one crossfades to its track
            // on the other player over 1 s.
            var scenes = new[] { new NightmareController.Scene { Time = 1, Track = tracks[0] }, new NightmareController.Scene { Time = 2, Track = tracks[1], CrossFade = 1 }, new NightmareController.Scene { Time = 3 } };
            var pad = Pad();
            Make<NightmareController>("nightmare", "Timeline", director, "MusicPlayer1", players[0], "MusicPlayer2", players[1], "Scenes", scenes, "TeleportTo", "Forest");
            Seconds(2);
            // Paused at the first stop, with the first track on player one.
            Assert.Equal(PlayState.Paused, director.state);
            Assert.InRange(director.time, 1, 1.1);
            Assert.Same(tracks[0], players[0].Track);

            // Submit resumes the timeline and sets V[100]; half a second into the 1-second
            // crossfade, player two is at about half volume.
            Press(pad);
            Seconds(0.5f);
            Assert.True(Holds("V[100]==1"));
            Assert.Same(tracks[1], players[1].Track);
            Assert.InRange(players[1].GetComponent<AudioSource>().volume, 0.3f, 0.7f);
            Seconds(1);
            // The timeline has paused again at the second stop.
            Assert.InRange(director.time, 2, 2.1);
            Press(pad);
            // The last submit teleports to Forest, making day 1 current and ending the idle state.
            Assert.True(EngineLoop.StepUntil(() => SceneManager.GetActiveScene().name == "Forest", 2f));
            Assert.True(Holds("CurrentDay==1") && !GameStateHandler.IsIdling);
        }

        [Fact]
        public void TheDemoEndScreenAppearsWithTheCursorAndLinksToTheStore()
        {
            string shown = null;
            var demo = Make<DemoController>("demo");
            demo.AppearSequence = new UnityEventSequence { Steps = new[] { new UnityEventSequence.Step { Event = Raise(() => shown = "appeared") } } };
            demo.DisappearSequence = new UnityEventSequence { Steps = new[] { new UnityEventSequence.Step { Event = Raise(() => shown = "gone") } } };
            // The cursor is hidden first, so its visible canvas proves that showing the demo
            // brings it back.
            GlobalBehaviour<CursorHelper>.Instance.Hide();
            Run("<call target='d' method='Show'/>", ("d", demo));
            Frames(2);
            Assert.Equal("appeared", shown);
            Assert.True(GlobalBehaviour<CursorHelper>.Instance.CanvasGroup.alpha > 0);

            demo.ToWishlist();
            demo.ToFeedback();
            demo.ToTitles();
            // Wishlist opens the store overlay, feedback opens the community page in the browser,
            // and titles runs the disappear sequence.
            Assert.Equal(("store/0", "https://steamcommunity.com/app/0", "gone"), (Steamworks.SteamFriends.LastOverlay, Application.lastOpenedURL, shown));
        }

        [Fact]
        public void TheLettersOverlayBlursTheSceneAndTurnsALetterAwayAtEachPress()
        {
            var group = New<CanvasGroup>();
            // The source object is kept at alpha 0, so the loaded copy can be told apart by its
            // alpha of 1.
            group.alpha = 0;
            var letters = new[] { Animated(New<Transform>(group).gameObject, ("Disappear", 0.5f)), Animated(New<Transform>(group).gameObject, ("Disappear", 0.5f)) };
            On<LettersCanvasController>(group.gameObject, "CanvasGroup", group, "Letters", letters, "openSound", new AudioInfo());
            // The flow instantiates a copy of the group's object and destroys it once it finishes.
            var flows = new AddressableDictionary { ["letters"] = new AddressableFlow { Reference = new AssetReference(group.gameObject), DestroyOnFinish = true } };
            Run("<call target='a' method='LoadAndRunAddressable'>letters</call>", ("a", Make<AddressableCallable>("addressables", "References", flows)));
            Seconds(1.2f);
            var blur = Get<PostProcessVolume>(GlobalBehaviour<BackgroundBlurEffect>.Instance, "volume");
            // Selects the copy as the only other CanvasGroup carrying a letters controller.
            var shown = Object.FindObjectsOfType<CanvasGroup>().Single(c => c != group && c.GetComponent<LettersCanvasController>());
            var copies = shown.GetComponentsInChildren<Animator>();
            Assert.Equal((1f, 1f), (shown.alpha, blur.weight));

            // Each press starts Disappear on the next letter in order; the second letter is
            // untouched after the first press.
            Press();
            Assert.True(copies[0].GetCurrentAnimatorStateInfo(0).IsName("Disappear") && !copies[1].GetCurrentAnimatorStateInfo(0).IsName("Disappear"));
            Seconds(0.6f);
            Press();
            Seconds(0.6f);
            Assert.True(copies[1].GetCurrentAnimatorStateInfo(0).IsName("Disappear"));
            Seconds(1.2f);
            Assert.Equal(0f, blur.weight);
            // Unity's overloaded == returns true for destroyed objects, so this proves that the
            // copy was destroyed.
            Assert.True(shown == null);
        }

        [Fact]
        public void AKeptOverlayMadeFromThePreloadedPrefabIsRemovedWhenFreed()
        {
            var group = New<CanvasGroup>();
            On<LettersCanvasController>(group.gameObject, "CanvasGroup", group, "Letters", new[] { Animated(New<Transform>(group).gameObject) }, "openSound", new AudioInfo());
            // Without DestroyOnFinish the copy is kept after it finishes running.
            var flows = new AddressableDictionary { ["letters"] = new AddressableFlow { Reference = new AssetReference(group.gameObject) } };
            var addressables = Make<AddressableCallable>("addressables", "References", flows);
            Seconds(6);
            addressables.StartCoroutine(addressables.LoadAndRunAddressable("letters"));
            Seconds(1.2f);
            // The source object and its kept copy.
            Assert.Equal(2, Object.FindObjectsOfType<LettersCanvasController>().Length);

            addressables.StartCoroutine(addressables.FreeAddressable("letters"));
            Frames(1);
            // Freeing destroys the copy and leaves only the source object.
            Assert.Same(group.gameObject, Object.FindObjectsOfType<LettersCanvasController>().Single().gameObject);
        }

        /// <summary>
        /// A physics body with the given joint type, a rigidbody and a circle collider.
        /// </summary>
        static GameObject Body(string name, System.Type joint)
        {
            var go = new GameObject(name, joint);
            On<Rigidbody2D>(go);
            On<CircleCollider2D>(go);
            return go;
        }

        [Fact]
        public void ARopeJoinsItsAnchorsAndBreaksWhenStretchedTooFar()
        {
            var head = Body("head", typeof(DistanceJoint2D));
            var tail = Body("tail", typeof(HingeJoint2D));
            var chain = New<SpriteRenderer>();
            chain.sprite = Sprite.Create(new Texture2D(50, 10), new Rect(0, 0, 50, 10), Vector2.one * 0.5f);
            chain.drawMode = SpriteDrawMode.Tiled;
            var player = New<Transform>();
            player.position = new Vector3(1, -1);
            var balto = New<Transform>();
            balto.position = new Vector3(-1, 0);
            bool broken = false;
            var rope = Inactive("rope");
            // A rope of 3 links 0.5 apart between head and tail, recording in broken when it
            // breaks.
            On<RopeManager>(rope, "head", head.GetComponent<Rigidbody2D>(), "tail", tail, "chainPrefab", Body("link", typeof(HingeJoint2D)), "chainSprite", chain.gameObject,
                "distance", 0.5f, "count", 3, "onBreak", Raise(() => broken = true));
            On<RopePickController>(rope, "player", player, "balto", balto);
            rope.SetActive(true);
            Run("<call target='r' method='PlayerPick'/><call target='r' method='BaltoPick'/>", ("r", rope));
            Frames(3);
            // After both picks the head sits at balto's position and the tail at the player's.
            Assert.Equal((balto.position, player.position), (head.transform.position, tail.transform.position));
            // The fourth sprite is the piece from the last link to the player: it is centred
            // halfway between them and its tiled width equals their distance.
            var piece = rope.GetComponentsInChildren<SpriteRenderer>()[3];
            var last = rope.GetComponentsInChildren<Rigidbody2D>()[2].transform.position;
            Assert.Equal((last + player.position) / 2, piece.transform.position);
            Assert.Equal((player.position - last).magnitude, piece.size.x, 3);
            Assert.False(broken);

            // Moving the player 7 units further stretches the rope until it breaks; the tail is
            // left behind below x 3 and turned into a dynamic body.
            player.position = new Vector3(8, -1);
            Seconds(0.5f);
            Assert.True(broken && tail.transform.position.x < 3);
            Assert.Equal(RigidbodyType2D.Dynamic, tail.GetComponent<Rigidbody2D>().bodyType);
        }

        [Fact]
        public void ARopeJointLaysItsLinksTowardItsTargetAtMostMaxDistanceApart()
        {
            var chain = New<SpriteRenderer>();
            chain.sprite = Sprite.Create(new Texture2D(50, 10), new Rect(0, 0, 50, 10), Vector2.one * 0.5f);
            chain.transform.localScale = new Vector3(2, 1, 1);
            var target = New<Transform>();
            target.position = new Vector3(3, 1);
            // Four links from the joint toward the target, at most 0.5 apart.
            var joint = Make<RopeJoint>("rope", "target", target, "count", 4, "maxDistance", 0.5f, "chainSprite", chain.gameObject);
            joint.transform.position = new Vector3(0, 1);
            Frames(3);

            var sprites = joint.GetComponentsInChildren<SpriteRenderer>();
            // One sprite per gap between the four links.
            Assert.Equal(3, sprites.Length);
            // Links laid from x 0 toward x 3 at most 0.5 apart sit at 0, 0.5, 1 and 1.5, so the
            // third sprite's centre is at 1.25.
            Near(new Vector3(1.25f, 1), sprites[2].transform.position);
            Assert.Equal(3f, sprites[2].transform.localScale.x, 3);
        }

        [Fact]
        public void ALevelFadesInWhenItsConditionHoldsBesideIgnoredLayers()
        {
            var level = Inactive("upstairs");
            var floor = New<SpriteRenderer>(level.transform);
            var ghost = New<SkeletonMecanim>(level.transform);
            On<SpineBlendable>(ghost.gameObject);
            var sign = New<SpriteRenderer>(level.transform);
            sign.gameObject.layer = 5;
            // The level is shown while S[30] holds, fading over 0.5 s, and renderers on layer 5
            // are ignored.
            On<LevelsOpacityController>(level, "Condition", "S[30]", "LayersToIgnore", (LayerMask)(1 << 5), "Time", 0.5f);
            level.SetActive(true);
            Frames(1);
            // At start the floor and the Spine skeleton are hidden at alpha 0, while the sign on
            // the ignored layer stays at 1.
            Assert.Equal((0f, 0f, 1f), (floor.color.a, ghost.Skeleton.A, sign.color.a));

            Eval("S[30]=1");
            // 0.25 s into the 0.5 s fade the floor is partway in; at 0.65 s both are fully shown.
            Seconds(0.25f);
            Assert.InRange(floor.color.a, 0.3f, 0.9f);
            Seconds(0.4f);
            Assert.Equal((1f, 1f), (floor.color.a, ghost.Skeleton.A));
        }

        [Fact]
        public void RenderersTakeTheSortingOfTheirLevelAndOfTheFirstConditionThatHolds()
        {
            var upstairs = new MultilevelSortingOrder.SortingOrderGroup { Name = "Upstairs", LayerName = "Roof", SortingSets = new MultilevelSortingOrder.SortingOrderDictionary { ["Body"] = 50 } };
            Make<MultilevelSortingOrder>("sorting", "SortingOrderGroups", new[] { upstairs });
            var lamp = New<SpriteRenderer>();
            // Offset 3 on top of the Upstairs level's Body order of 50 gives 53, on that level's
            // Roof layer.
            On<MultilevelSortingOrderOverride>(lamp.gameObject, "LevelName", "Upstairs", "LayerName", "Body", "Offset", 3);
            var lucy = New<SpriteRenderer>();
            // The first entry whose condition holds wins: at first only "1" holds, giving Floor
            // and order 1; once S[31] is 1 the first entry, Roof and order 60, takes over.
            On<PlayerConditionalSortingLayerOverride>(lucy.gameObject, "SortingLayers", new[]
            {
                new PlayerConditionalSortingLayerOverride.ConditionalSortingLayer { Condition = "S[31]==1", SortingLayerName = "Roof", SortingOrder = 60 },
                new PlayerConditionalSortingLayerOverride.ConditionalSortingLayer { Condition = "1", SortingLayerName = "Floor", SortingOrder = 1 }
            });
            Frames(2);
            Assert.Equal(("Roof", 53, "Floor", 1), (lamp.sortingLayerName, lamp.sortingOrder, lucy.sortingLayerName, lucy.sortingOrder));
            Eval("S[31]=1");
            Frames(1);
            Assert.Equal(("Roof", 60), (lucy.sortingLayerName, lucy.sortingOrder));
        }

        [Fact]
        public void ASpinePathBlendsInTowardItsConditionalReferenceWithBothMixesTogether()
        {
            // The reach path with its hand reference is used while S[32] is 1.
            var reach = Entry<ConditionalTransform>("condition", "S[32]==1", "reference", new GameObject("hand").transform, "pathNameOverride", "Reach");
            reach.Reference.position = new Vector3(5, 1);
            var figure = Inactive("figure");
            On<SpinePathConstraintController>(figure, "conditionalReferences", new[] { reach }, "pathName", "Idle", "ikName", "Arm", "boneName", "Hand", "size", new Rect(0, 0, 10, 1));
            figure.SetActive(true);
            var skeleton = figure.GetComponent<SkeletonAnimation>().Skeleton;
            var path = skeleton.FindPathConstraint("Reach");
            var arm = skeleton.FindIkConstraint("Arm");
            Frames(2);
            // Before the condition holds, Reach and the Arm IK have mix 0 and Idle has mix 1.
            Assert.Equal((0f, 0f, 1f), (path.TranslateMix, arm.Mix, skeleton.FindPathConstraint("Idle").TranslateMix));

            Eval("S[32]=1");
            Frames(10);
            // Ten frames in, the Reach mix is about half, and its rotate mix moves with its
            // translate mix.
            Assert.InRange(path.TranslateMix, 0.4f, 0.6f);
            Assert.Equal(path.TranslateMix, path.RotateMix);
            Seconds(0.5f);
            Assert.Equal((1f, 1f, 1f, 0f), (path.TranslateMix, path.RotateMix, arm.Mix, skeleton.FindPathConstraint("Idle").RotateMix));
            // The reference's x of 5 across the 10-wide size is 0.5 of the way, so the path
            // position is -0.67 + 0.5 * 1.67 ≈ 0.165.
            Assert.Equal(-0.67f + 0.5f * 1.67f, path.Position, 3);
            Assert.Equal((5f, 1f), (skeleton.FindBone("Hand").X, skeleton.FindBone("Hand").Y));
        }

        [Fact]
        public void ObjectsFollowSpineBonesAndAReflectionFollowsItsSourceAlongItsSpline()
        {
            MainCamera();
            var monster = Inactive("monster");
            monster.transform.position = new Vector3(2, 0);
            // The monster stands at (2,0), so its eye bone at local (1,1) is at world (3,1).
            On<SkeletonMecanim>(monster).Skeleton.FindBone("Eye").SetLocalPosition(new Vector2(1, 1));
            var eye = new GameObject("eye").transform;
            var lamp = new GameObject("lamp").transform;
            On<MonsterEyeCollider>(monster, "eyeBone", "Eye", "zPosition", 5f, "targetEye", eye);
            On<LockToSpineBone>(monster, "boneName", "Eye", "target", lamp, "offset", Vector3.up);
            monster.SetActive(true);
            var source = new GameObject("Lucy").transform;
            source.position = new Vector3(5, 3);
            var mirror = Inactive("reflection");
            On<BezierSpline>(mirror, "points", new[] { new Vector3(0, -2), new Vector3(3, -2), new Vector3(7, -2), new Vector3(10, -2) });
            var reflected = On<SkeletonMecanim>(mirror).Skeleton;
            On<Reflection>(mirror, "source", source, "to", new Vector2(10, 0));
            mirror.SetActive(true);
            Frames(3);
            // The eye takes the bone's position at z 5, giving (3,1,5); the lamp adds its offset
            // of one unit up, giving (3,2,0).
            Near(new Vector3(3, 1, 5), eye.position);
            Near(new Vector3(3, 2, 0), lamp.position);
            // The spline runs along y -2 from x 0 to 10, so a source at x 5 places the reflection
            // at (5,-2), at half alpha and half x scale.
            Near(new Vector3(5, -2, 0), mirror.transform.position);
            Assert.Equal((0.5f, 0.5f), (reflected.A, mirror.transform.localScale.x));

            // At x -1 the source is before the spline's first point, and the reflection is faded
            // out.
            source.position = new Vector3(-1, 3);
            Frames(1);
            Assert.Equal(0f, reflected.A);
        }

        [Fact]
        public void TheBarnCursorCarriesTheHeldItemWhileThePlayerIsFree()
        {
            var camera = MainCamera();
            Global<JoypadStateManager>.Instance.Init();
            var item = InventoryDatabase.Instance.Items.First(i => i.ID == 2);
            var sprite = item.Icon;
            var icon = New<SpriteRenderer>();
            var barn = Make<BarnCursorHelper>("barn cursor", "sprite", icon, "glow", New<SpriteRenderer>(), "offset", Vector3.up);
            EngineLoop.SetMousePosition(camera.WorldToScreenPoint(new Vector3(3, 2)));
            // V[1]=2 makes the item with ID 2 the held one, so the cursor icon shows that item's
            // sprite.
            Eval("V[1]=2");
            Frames(2);
            Assert.True(icon.enabled && icon.sprite == sprite);
            // The mouse points at world (3,2), and the offset of one unit up puts the cursor at
            // (3,3,0).
            Near(new Vector3(3, 3, 0), barn.transform.position);

            // In the cinematic state the player is not free, and the icon is hidden.
            GameStateHandler.Instance.State = GAMESTATES.CINEMATIC;
            Frames(1);
            Assert.False(icon.enabled);
        }

        [Fact]
        public void ACharacterStandsWhereItsConditionsSayAndWalksAtItsFacingsSpeed()
        {
            // S[33] is set before the squirrel wakes, so the condition holds when its positions
            // are applied.
            Eval("S[33]=1");
            var squirrel = Inactive("squirrel");
            var agent = On<PolyNavAgent>(squirrel);
            var facing = On<CharacterMovementController>(squirrel);
            // Both conditions hold, and the test expects the second entry's position and left
            // facing.
            On<SquirrelController>(squirrel, "IsPositionStoreActive", "1", "positions", new[]
            {
                Entry<SquirrelController.SquirrelPosition>("condition", "1"),
                Entry<SquirrelController.SquirrelPosition>("condition", "S[33]==1", "position", new Vector3(4, 2), "direction", Directions.Left)
            });
            // Facing left gives speed 3; every other facing uses the default 1.
            On<CharacterSpeedByDirection>(squirrel, "defaultSpeed", 1f, "speedByDirections", new SpeedDirectionDictionary { [Directions.Left] = 3f });
            squirrel.SetActive(true);
            Frames(1);
            Assert.Equal(new Vector3(4, 2), squirrel.transform.position);
            Assert.Equal((Directions.Left, 3f), (facing.CurrentDirection, agent.maxSpeed));

            // Walking right switches the facing and drops the speed to the default of 1.
            agent.SetDestination(new Vector2(8, 2));
            Frames(2);
            Assert.Equal((Directions.Right, 1f), (facing.CurrentDirection, agent.maxSpeed));
        }

        [Fact]
        public void TheNarratorCaptionShowsItsTranslatedTextOverItsBackgroundUntilAPress()
        {
            var narrator = Inactive("narrator");
            var text = New<TextMeshProUGUI>();
            On<AdvancedScaleLetteringTextAnimation>(text.gameObject);
            var background = New<Image>();
            On<NarratorController>(narrator, "textRect", text.rectTransform, "background", background, "group", On<CanvasGroup>(narrator));
            Make<MessageFacade>("messages", "message", new GameObject("m"), "choices", new GameObject("c"), "narrator", narrator, "canvasGroup", New<CanvasGroup>());
            Frames(2);
            // The language is switched for the run only; finally restores English so later tests
            // see it whatever happens.
            TranslationManager.CurrentLanguage = "Italian";
            try
            {
                // The background alpha of 0.5 and the red text come from the attributes; the eval
                // waits until the caption closes.
                Run("<narrator backgroundColor='0,0,0,0.5' color='1,0,0'>Enabled</narrator><eval>V[22]=1</eval>");
                Seconds(1.2f);
            }
            finally
            {
                TranslationManager.CurrentLanguage = "English";
            }
            Assert.True(narrator.activeSelf);
            Assert.Equal(("Attivo", 0.5f, Color.red), (text.text, background.color.a, text.color));
            Seconds(1);
            // A second later the caption is still open, so V[22] is unset.
            Assert.True(Holds("V[22]==0"));

            Press();
            Seconds(1.2f);
            // After the press the text fades out, the narrator is deactivated and the eval has
            // run.
            Assert.Equal(0f, text.alpha);
            Assert.False(narrator.activeSelf);
            Assert.True(Holds("V[22]==1"));
        }

        [Fact]
        public void GameOptionsSetByScriptsAndTheJoypadStateGateWhatThePlayerCanOpen()
        {
            bool? itemsShown = null;
            // Made while CanOpenItems is true, so onActive fires as soon as the dispatcher wakes.
            Make<GameOptionsDispatcher>("items button", "option", "CanOpenItems", "onActive", Raise(() => itemsShown = true), "onInactive", Raise(() => itemsShown = false));
            Assert.True(itemsShown);
            try
            {
                // Without an active attribute the key turns CanOpenItems off, blocking the item
                // menu while the song and game menus stay open.
                Run("<game_options key='CanOpenItems'/><game_options key='CanOpenDiary' active=''/>");
                Assert.False(Guard.Can(GameAbilities.OpenItemMenu));
                Assert.True(Guard.Can(GameAbilities.OpenSongMenu) && Guard.Can(GameAbilities.OpenGameMenu));
                // The MENU state fires onInactive and also blocks the game menu.
                GameStateHandler.Instance.State = GAMESTATES.MENU;
                Assert.False(itemsShown);
                Assert.False(Guard.Can(GameAbilities.OpenGameMenu));
            }
            finally
            {
                // The option is put back in finally, so later tests find it on.
                GameOptions.Options["CanOpenItems"] = true;
            }
            GameStateHandler.Instance.State = GAMESTATES.Normal;
            Press(Pad());
            Global<JoypadStateManager>.Instance.State = JoypadStates.SongSelection;
            // In the SongSelection joypad state, opening the game menu and starting song select
            // are refused, while cancelling and unselecting are allowed.
            Assert.False(Guard.Can(GameAbilities.OpenGameMenu) || Guard.Can(GameAbilities.StartSongSelect));
            Assert.True(Guard.Can(GameAbilities.CancelSongSelect) && Guard.Can(GameAbilities.UnselectSong));
        }

        [Fact]
        public void TheScreenShakesByItsOffsetOrItsPositionAndTheCameraStillFollows()
        {
            var camera = MainCamera();
            var follow = camera.gameObject.AddComponent<CameraFollow>();
            // One configuration named hit, lasting 0.5 s with strength (1,1,0).
            var shaker = Make<ScreenShakeCallable>("shaker", "configurations", new[] { Entry<ShakeConfiguration>("name", "hit", "time", 0.5f, "strength", new Vector3(1, 1, 0)) });
            foreach (var method in new[] { "ShakeScreen", "ShakeScreenPosition" })
            {
                Run("<call target='s' method='" + method + "'>hit</call>", ("s", shaker.gameObject));
                float largest = 0;
                // 40 frames, about 0.67 s, outlast the 0.5 s shake; the loop records the largest
                // distance from the rest position.
                for (int i = 0; i < 40; i++)
                {
                    Frames(1);
                    largest = Mathf.Max(largest, Vector3.Distance(camera.transform.position, new Vector3(0, 0, -10)));
                }
                Assert.True(largest > 0.1f, method);
                // After each shake the camera is back at its rest position.
                Near(new Vector3(0, 0, -10), camera.transform.position);
            }
            // The follow component can still move the camera after both kinds of shake.
            follow.Position = new Vector3(2, 1, -10);
            Frames(1);
            Near(new Vector3(2, 1, -10), camera.transform.position);
        }
    }
}
