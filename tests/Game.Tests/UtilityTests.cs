/*
 * Tests for small game components, each building scene objects with the base class's helpers,
 * advancing frames or seconds, and asserting what the components did. Tests share global state:
 * script variables written by Eval and read by ConditionParser, GameStateHandler.Instance,
 * SceneManager.sceneLoaded and GameEventBus.OnEvent. Each handler a test adds to those events is
 * removed in a finally block, so a failed assert cannot leave it firing in later tests.
 */
using DG.Tweening;
using Game.Utilities;
using Game.Utilities.Prospective;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The small components that follow game variables, relay values, scale by perspective, place arrivals and run script calls.</summary>
    public class UtilityTests : GameTest
    {
        [Fact]
        public void ComponentsFollowTheGameVariablesTheirConditionsRead()
        {
            // The door starts inactive so every condition component is attached before any of them
            // wakes, and all of them start together at SetActive(true).
            var door = Inactive("door");
            var animator = On<Animator>(door);
            // The controller must declare Stage and Open, because the animator can only hold
            // parameters its controller defines.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { parameters = new[]
            {
                new AnimatorControllerParameter { name = "Stage", type = AnimatorControllerParameterType.Int },
                new AnimatorControllerParameter { name = "Open", type = AnimatorControllerParameterType.Bool }
            } };
            var light = On<Light>(door);
            On<ComponentEventCondition>(door, "component", light, "condition", "S[40]");
            On<AnimatorParameterEventCondition>(door, "AnimatorParameter", "Stage", "VariableCondition", "V[40]");
            // With ContinuousRefresh off, the asserts expect Open to stay false after S[41]=1
            // until the game state changes.
            With(door.AddComponent<AnimatorParameterEventCondition>(), "AnimatorParameter", "Open", "VariableCondition", "S[41]", "ContinuousRefresh", false);
            var skeleton = On<SkeletonMecanim>(door).Skeleton;
            On<SkeletonSkinEventCondition>(door, "conditionalSkins", new[] { Entry<ConditionalSkin>("skin", "Night", "condition", "S[42]") }, "continuousRefresh", false);
            On<SkeletonSlotEventCondition>(door, "variableCondition", "S[42]", "slotAttachment", Entry<SlotAttachment>("slot", "Head", "attachment", "Hat"));
            var glow = new ShaderOption { Name = "_Glow", Value = new NumericType { Type = SupportedTypes.Float, FloatValue = 2 } };
            var material = On<SpriteRenderer>(door).material;
            On<ConditionalShaderOptions>(door, "options", new[] { Entry<ConditionalShaderOption>("condition", "S[42]", "option", glow) });
            door.SetActive(true);
            // All variables are still 0 after the first frame, so the light stays off and Stage
            // stays 0.
            Frames(1);
            Assert.False(light.enabled);
            Assert.Equal(0, animator.GetInteger("Stage"));

            Eval("S[40]=1; V[40]=3; S[41]=1; S[42]=1");
            Frames(1);
            Assert.True(light.enabled);
            // The slot condition follows S[42] within one frame, while the skin and shader option
            // do not.
            Assert.Equal((3, false, "Hat"), (animator.GetInteger("Stage"), animator.GetBool("Open"), skeleton.FindSlot("Head").Attachment.Name));
            Assert.Null(skeleton.Skin);
            Assert.Equal(0f, material.GetFloat("_Glow"));

            // Only this state change applies the skin and the glow value, even though S[42] has
            // been 1 since the last Eval.
            GameStateHandler.Instance.State = GAMESTATES.GAMEPLAY;
            Assert.Equal((true, "Night", 2f), (animator.GetBool("Open"), skeleton.Skin.Name, material.GetFloat("_Glow")));
            Eval("S[42]=0");
            Frames(1);
            // Clearing S[42] removes the slot's attachment rather than restoring an earlier one.
            Assert.Null(skeleton.FindSlot("Head").Attachment);
        }

        [Fact]
        public void ADispatcherFiresTheFirstEventWhoseTestTheValuePasses()
        {
            string fired = null;
            // Each entry records its own operator and value in fired, so an assert can tell which
            // entry ran, for example "GreaterOrEqual 2".
            ConditionalEvent When(ConditionalTypes type, ConditionalOperators op, string value)
                => Entry<ConditionalEvent>("type", type, "operatorValue", op, "comparisonValue", value, "eventDispatch", Raise(() => fired = op + " " + value));
            var dispatcher = Make<ConditionalDispatcher>("dispatcher", "conditions", new[]
            {
                When(ConditionalTypes.Integer, ConditionalOperators.Greater, "5"),
                When(ConditionalTypes.Integer, ConditionalOperators.GreaterOrEqual, "2"),
                When(ConditionalTypes.String, ConditionalOperators.StartsWith, "Lu"),
                When(ConditionalTypes.Boolean, ConditionalOperators.Equal, "true")
            });

            // 3 fails "> 5" but passes ">= 2", so the second entry fires.
            dispatcher.SetInteger(3);
            Assert.Equal("GreaterOrEqual 2", fired);
            // 7 passes both integer tests, and the first in list order wins.
            dispatcher.SetInteger(7);
            Assert.Equal("Greater 5", fired);
            dispatcher.SetString("Lucy");
            Assert.Equal("StartsWith Lu", fired);
            fired = null;
            // false fails Equal "true", and no entry is typed Float, so neither call fires
            // anything.
            dispatcher.SetBoolean(false);
            dispatcher.SetFloat(9);
            Assert.Null(fired);
        }

        [Fact]
        public void CharactersScaleByTheirHeightInTheMapsAreasUnlessAZoneHoldsThem()
        {
            var map = new GameObject("map");
            map.transform.position = new Vector3(0, 5);
            // The expected scales fit a linear blend from maxSize at the area's bottom to minSize
            // at its top, with the rect offset by the map's y of 5. Lucy at y 6 is a quarter of
            // the way up the 4-high area, so 1.2 − 0.25 × 0.6 = 1.05.
            On<MultiAreaProspective>(map, "areas", new[] { Entry<Area>("rect", new Rect(-5, 0, 10, 4), "maxSize", 1.2f, "minSize", 0.6f) });
            On<MapProspective>(map);
            var lucy = new GameObject("Lucy", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(CharacterProspective));
            lucy.transform.position = new Vector3(0, 6);
            // The negative x scale checks that only the magnitude changes and the facing sign is
            // kept.
            lucy.transform.localScale = new Vector3(-1, 1, 1);
            var zone = New<BoxCollider2D>();
            zone.isTrigger = true;
            zone.transform.position = new Vector3(3, 6);
            // The trigger's SizeValue replaces the area-based scale while Lucy overlaps it.
            On<ProspectiveDisableArea>(zone.gameObject, "SizeValue", 0.5f);
            // Two frames give the physics step and the scale update time to run.
            Frames(2);
            Near(new Vector3(-1.05f, 1.05f, 1), lucy.transform.localScale);

            lucy.transform.position = new Vector3(3, 6);
            Frames(2);
            Near(new Vector3(-0.5f, 0.5f, 1), lucy.transform.localScale);
            lucy.transform.position = new Vector3(0, 7);
            Frames(2);
            // Back out of the zone at y 7, Lucy is halfway up: 1.2 − 0.5 × 0.6 = 0.9.
            Near(new Vector3(-0.9f, 0.9f, 1), lucy.transform.localScale);

            Object.Destroy(map);
            // With the old map gone, Lucy's scale now comes from the replacement map's area.
            On<MapProspective>(Make<AreaProspective>("other map", "Area", new Rect(-5, 5, 10, 4)).gameObject);
            Frames(2);
            Near(new Vector3(-0.75f, 0.75f, 1), lucy.transform.localScale);
        }

        [Fact]
        public void BaltoAppearsAtTheSpawnPointTheTeleportNamesAndWalksIn()
        {
            PolyNavAgent balto = null;
            // The handler builds Balto and both spawn points in the newly loaded scene, so they
            // exist when the teleport looks for the named point.
            System.Action<Scene, LoadSceneMode> build = (scene, mode) =>
            {
                balto = new GameObject("Balto", typeof(CharacterMovementController)).AddComponent<PolyNavAgent>();
                // The door point is at x 10 with ArrivalPoint (-3, 0), so Balto appears at 10,
                // faces left and walks to about 7.
                Make<BaltoSpawnPoint>("door", "subject", balto, "ArrivalPoint", new Vector2(-3, 0)).transform.position = new Vector3(10, 0);
                // The window point is never chosen here. Balto appearing at x 10 shows that only
                // the named point is used.
                Make<BaltoSpawnPoint>("window", "subject", balto, "ArrivalPoint", new Vector2(3, 0)).transform.position = new Vector3(-10, 0);
            };
            SceneManager.sceneLoaded += build;
            try
            {
                TeleportManager.Teleport("Barn", Params.Put("spawnPoint", "door"));
                Frames(3);
            }
            finally
            {
                SceneManager.sceneLoaded -= build;
            }
            Assert.Equal(10f, balto.transform.position.x, 1);
            Assert.Equal(Directions.Left, balto.GetComponent<CharacterMovementController>().CurrentDirection);
            Seconds(1.5f);
            Assert.InRange(balto.transform.position.x, 6.9f, 7.1f);
        }

        [Fact]
        public void FollowersGoToTheAttractionPointWhileThePlayerIsInItsZone()
        {
            var lucy = new GameObject("Lucy", typeof(Rigidbody2D), typeof(CircleCollider2D));
            var zone = New<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(2, 2);
            zone.transform.position = new Vector3(5, 0);
            // LayerMask 1 selects layer 0, the layer Lucy's new GameObject has by default.
            On<AttractionPoint>(zone.gameObject, "offset", new Vector3(0, 2), "layerMask", (LayerMask)1);
            var balto = new GameObject("Balto");
            Run("<follow subject='b' target='l' speed='4'/>", ("b", balto), ("l", lucy));
            lucy.transform.position = new Vector3(5, 0);
            Seconds(2);
            // While Lucy is inside the zone, Balto heads for the zone's position plus the offset,
            // (5, 0) + (0, 2).
            Near(new Vector3(5, 2), balto.transform.position);

            lucy.transform.position = new Vector3(-2, 2);
            Seconds(2);
            // Leaving the zone clears the shared static attraction point, and following resumes,
            // stopping Balto just under 1 unit from Lucy.
            Assert.Null(FollowCommand.AttractionPoint);
            Assert.InRange(Vector3.Distance(lucy.transform.position, balto.transform.position), 0.9f, 1f);
        }

        [Fact]
        public void ScriptCallsReplayAnObjectsTweenAndAskForAnItemPreview()
        {
            var door = new GameObject("door");
            // The door stays inactive until the tween, agent and callables are all configured, so
            // they start together.
            door.SetActive(false);
            var tween = door.AddComponent<DOTweenAnimation>();
            tween.animationType = DOTweenAnimation.AnimationType.Move;
            tween.endValueV3 = new Vector3(2, 0, 0);
            tween.duration = 0.5f;
            tween.id = "open";
            // With autoPlay off, the tween only moves when a script call plays it, so x is still 0
            // after 15 frames.
            tween.autoPlay = tween.autoKill = false;
            var agent = door.AddComponent<PolyNavAgent>();
            door.AddComponent<TweenCallable>();
            door.AddComponent<ItemPreviewCallable>();
            door.SetActive(true);
            Frames(15);
            Assert.Equal(0f, door.transform.position.x);
            string asked = null;
            // The listener records only the condition of a ProcessItemPreview event and leaves
            // asked unchanged for any other event.
            System.Action<GameEventBus.EventNames, Params> listener = (name, data) => asked = name == GameEventBus.EventNames.ProcessItemPreview ? data.Get<string>("condition") : asked;
            GameEventBus.OnEvent += listener;
            try
            {
                Run("<call target='d' method='PlayTween'>open</call><call target='d' method='ShowItemPreview'>V[1]==2</call>", ("d", door));
                Seconds(0.25f);
                // Midway through the 0.5 s tween, the agent is disabled and the preview has not
                // been requested, so the second call waits for the first to finish.
                Assert.False(agent.enabled || asked != null);
                Assert.InRange(door.transform.position.x, 0.1f, 1.9f);
                Seconds(0.5f);
            }
            finally
            {
                GameEventBus.OnEvent -= listener;
            }
            Assert.True(agent.enabled);
            // Once the tween ends, the agent is re-enabled and the preview request carries the
            // call's text unchanged as its condition.
            Assert.Equal((2f, "V[1]==2"), (door.transform.position.x, asked));

            Run("<call target='d' method='RewindTween'>open</call><eval>V[40]=1</eval>", ("d", door));
            Seconds(0.25f);
            Assert.InRange(door.transform.position.x, 0.1f, 1.9f);
            // The eval after the rewind has not run at 0.25 s, so script steps wait for the rewind
            // to finish.
            Assert.True(ConditionParser.ParseExpression("V[40]==0"));
            Seconds(0.5f);
            Assert.Equal(0f, door.transform.position.x);
            Assert.True(ConditionParser.ParseExpression("V[40]==1"));
        }
    }
}
