/*
 * Tests that run map events from XML scripts. The MapEvent helper wraps page markup in an event
 * element, stores it as the event's script, and maps names to objects so that target and subject
 * attributes can find them. Each test sets variables with ConditionParser, runs the event or lets
 * it start by itself, advances frames, then checks variables, components and game state.
 */
using System.Collections.Generic;
using Game.Utilities;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Map events run from their XML scripts: the active page, its commands and the run's lifecycle.</summary>
    public class XmlScriptTests : EngineTest
    {
        /// <summary>
        /// Builds a MapEvent from page markup and the name–object pairs that the script's commands
        /// refer to by name.
        /// </summary>
        internal static MapEvent MapEvent(string pages, params (string name, Object value)[] bindings)
        {
            var mapEvent = new GameObject("event").AddComponent<MapEvent>();
            Set(mapEvent, "script", new TextAsset("<event>" + pages + "</event>"));
            var dictionary = new BindingDictionary();
            foreach (var (name, value) in bindings)
            {
                dictionary[name] = value;
            }
            Set(mapEvent, "bindings", dictionary);
            return mapEvent;
        }

        /// <summary>
        /// Checks a condition against the current variables, which is how asserts read what scripts
        /// wrote.
        /// </summary>
        static bool Holds(string condition) => ConditionParser.ParseExpression(condition, false);

        [Fact]
        public void TheActivePageRunsItsCommandsWhileTheGameIsHeld()
        {
            var ghost = new GameObject("ghost");
            ghost.AddComponent<Spine.Unity.SkeletonMecanim>();
            ghost.AddComponent<SkeletonAlphaCallable>();
            var mapEvent = MapEvent(
                "<page condition='S[4]==0'><eval>V[10]=1</eval></page>" +
                "<page condition='S[4]==1'><call target='ghost' method='FadeOutSkeletonAlpha'>0.5</call><eval>V[10]=2</eval></page>",
                ("ghost", ghost));
            // S[4]=1 makes the second page the active one. The first page's eval never runs, so
            // V[10] never becomes 1.
            ConditionParser.Parse("S[4]=1").Evaluate();

            bool ended = false;
            mapEvent.Run(() => ended = true);
            Frames(10);

            Assert.True(GameStateHandler.Is(GAMESTATES.CINEMATIC));
            // After 10 frames the 0.5 s fade is still running, so the eval that follows it has not
            // set V[10].
            Assert.True(Holds("V[10]==0"));
            Frames(30);
            Assert.True(ended);
            Assert.Equal(0f, ghost.GetComponent<Spine.Unity.SkeletonMecanim>().Skeleton.A);
            Assert.True(Holds("V[10]==2"));
            Assert.False(GameStateHandler.IsIdling);
        }

        [Fact]
        public void NodesAreSkippedByTheirConditionOrDisabledAndQuestRunsItsFirstChild()
        {
            var mapEvent = MapEvent(
                "<page><eval if='S[1]==1'>V[11]=1</eval><eval disabled=''>V[12]=1</eval><eval if='S[1]==0'>V[13]=1</eval>" +
                "<quest><eval>V[14]=1</eval><eval>V[15]=1</eval></quest></page>");

            mapEvent.Run();
            Frames(2);

            Assert.True(Holds("V[11]==0 && V[12]==0 && V[13]==1 && V[14]==1 && V[15]==0"));
        }

        [Fact]
        public void APreventedRunStopsBeforeItStartsAndAFullRunDispatchesEveryStep()
        {
            var mapEvent = MapEvent("<page><eval>V[16]=V[16]+1</eval></page>");
            var names = new List<GameEventBus.EventNames>();
            bool prevent = true;
            System.Action<GameEventBus.EventNames, Params> listener = (name, data) =>
            {
                // Only InterpreterEvents that belong to this map event are recorded, so bus
                // traffic from other events cannot change the list.
                if (data.Get("event") is InterpreterEvent interpreterEvent && interpreterEvent.Interpreter == mapEvent)
                {
                    names.Add(name);
                    if (prevent && name == GameEventBus.EventNames.AdjustInterpreterEventOrientation)
                    {
                        // Preventing at the orientation step stops the run before the script:
                        // V[16] stays 0 and CanStart stays true, so the event can run again.
                        interpreterEvent.Prevent();
                    }
                }
            };
            GameEventBus.OnEvent += listener;
            try
            {
                mapEvent.Run();
                Frames(1);
                Assert.True(Holds("V[16]==0"));
                Assert.True(mapEvent.CanStart);

                prevent = false;
                // The list is cleared so the assert sees only the second, unprevented run's five
                // steps in order.
                names.Clear();
                mapEvent.Run();
                Frames(1);
            }
            finally
            {
                GameEventBus.OnEvent -= listener;
            }
            Assert.True(Holds("V[16]==1"));
            Assert.Equal(new[]
            {
                GameEventBus.EventNames.PrepareInterpreterEvent, GameEventBus.EventNames.AdjustInterpreterEventOrientation,
                GameEventBus.EventNames.EventNameStart, GameEventBus.EventNames.EndInterpreterEvent, GameEventBus.EventNames.AfterEndInterpreterEvent
            }, names);
        }

        [Fact]
        public void AContactPageRunsWhileASongIsHeldDroppingTheSongAndHidingTheCursor()
        {
            var mapEvent = MapEvent("<page contact=''><eval>V[18]=1</eval></page>");
            // A held song (CurrentSong 3) does not stop a contact page from running, and the run
            // sets CurrentSong back to 0.
            ConditionParser.Parse("CurrentSong=3").Evaluate();

            mapEvent.Run();
            Frames(2);

            Assert.True(Holds("V[18]==1 && CurrentSong==0"));
            Assert.Equal(0f, GlobalBehaviour<Game.UI.CursorHelper>.Instance.CanvasGroup.alpha);
        }

        [Fact]
        public void AnAutoPageStartsByItselfAndAParallelOneLeavesTheGameFree()
        {
            var box = new GameObject("box");
            // Nothing calls Run. The auto page starts once its condition holds, and its closing
            // S[5]=0 keeps it from starting again.
            MapEvent("<page condition='S[5]==1' auto='' parallel=''>" +
                "<tween subject='box' type='move' time='0.5' ease='1' value='2,0,0'/><eval>S[5]=0</eval></page>", ("box", box));
            // These frames let the event settle while S[5] is still 0, so the page starts only
            // after the variable changes.
            Frames(2);
            ConditionParser.Parse("S[5]=1").Evaluate();

            Frames(10);
            // After 10 frames the 0.5 s move is partway, with x between 0 and 2.
            Assert.True(box.transform.position.x > 0 && box.transform.position.x < 2);
            Assert.False(GameStateHandler.IsIdling);
            Frames(30);
            Assert.Equal(2f, box.transform.position.x, 3);
            Assert.True(Holds("S[5]==0"));
        }

        [Fact]
        public void AHeldItemIsHandledOnlyByAnActivePageThatTestsIt()
        {
            var mapEvent = MapEvent("<page><eval>V[17]=1</eval></page><page condition='V[1]==3'><eval>V[17]=3</eval></page>");

            GameStateHandler.Instance.SetItem(5);
            // With item 5 held, V[1]==3 fails, so the active page is the first one, which tests no
            // item.
            Assert.True(mapEvent.HasItemNotHandled());
            GameStateHandler.Instance.SetItem(3);
            // With item 3 held, the page testing V[1]==3 becomes active, so the item counts as
            // handled.
            Assert.False(mapEvent.HasItemNotHandled());
            Assert.False(mapEvent.AcceptsSong());
            Assert.True(mapEvent.HasInteractiveActivation());
        }

    }
}
