using System;
using System.Collections;
using Game.UI.SongMenu;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The framework core: conditions over game variables, the event bus, value bags and script-callable methods.</summary>
    public class CoreFrameworkTests : EngineTest
    {
        [Fact]
        public void AnAssignmentTakesEffectWhenEvaluated()
        {
            // Parsing only builds the expression; the store into V[2] happens when Evaluate runs,
            // so the comparison below still sees the old value.
            var assignment = ConditionParser.Parse("V[2]=3");
            Assert.Equal(0, ConditionParser.Parse("V[2]==3").Evaluate());

            assignment.Evaluate();

            Assert.Equal(1, ConditionParser.Parse("V[2]==3").Evaluate());
            // V[2] and StateVariables.SongId name the same slot.
            Assert.Equal(3, GameStateHandler.Instance.GetVariable(StateVariables.SongId));
        }

        [Theory]
        [InlineData("1+2*3", 7)]
        [InlineData("(1+2)*3", 9)]
        [InlineData("10/3 + 7%3", 4)]
        [InlineData("-2+5", 3)]
        [InlineData("1<2 && 2<=2", 1)]
        [InlineData("0 || 3>4", 0)]
        [InlineData("1 or 0 and 0", 1)]
        [InlineData("!0 == 1", 1)]
        [InlineData("2+3==5 && 1!=1", 0)]
        [InlineData("V[7]=4; V[7]*V[7]", 16)]
        [InlineData("", 0)]
        public void OperatorsFollowTheirPrecedence(string text, int expected)
        {
            // Division is integer: "10/3 + 7%3" is 3 + 1 = 4. "and" binds tighter than "or",
            // statements split by ';' yield the last value, and empty text yields 0.
            Assert.Equal(expected, ConditionParser.Parse(text, false).Evaluate());
        }

        [Theory]
        [InlineData("V[1")]
        [InlineData("1 +")]
        [InlineData("(1")]
        [InlineData("1 = 2")]
        [InlineData("Unknown")]
        [InlineData("Q[1]")]
        [InlineData("I[#NoSuchItem#]")]
        public void MalformedTextIsRejected(string text)
        {
            // Unknown prefixes, unknown item names and a non-variable on the left of '=' fail at
            // parse time, not at evaluation.
            Assert.Throws<FormatException>(() => ConditionParser.Parse(text, false));
        }

        [Fact]
        public void SwitchesItemsAndCollectiblesAreReadAndWritten()
        {
            ConditionParser.Parse("S[3]=1").Evaluate();
            Global<PlayerState>.Instance.SetItem(1, 2);
            GameStateHandler.Instance.SetItem(3);

            Assert.True(ConditionParser.ParseExpression("S[3]"));
            Assert.Equal(1, GameStateHandler.Instance.GetData().switches[3]);
            // An item can be named as #Item1# or by its number 1; both read the same count.
            Assert.True(ConditionParser.ParseExpression("I[#Item1#]==2 && I[1]==2 && I[2]==0"));
            // Setting the current item also sets V[1].
            Assert.True(ConditionParser.ParseExpression("CurrentItem==3 && V[1]==3"));

            var collectible = new CollectibleProps(InventoryDatabase.Instance.Collectibles[4]);
            // C[5] is the collectible at list index 4.
            ConditionParser.Parse("C[5]=1").Evaluate();
            // IsCollected is checked only after the state returns to Normal.
            GameStateHandler.Instance.State = GAMESTATES.Normal;
            Assert.True(collectible.IsCollected);
        }

        [Fact]
        public void EveryStateSetReachesTheListenersAndOnlyFreePlayIsNotIdling()
        {
            int calls = 0;
            Action<GAMESTATES, GAMESTATES> listener = (value, old) => calls++;
            GameStateHandler.StateChanged += listener;
            try
            {
                GameStateHandler.Instance.State = GAMESTATES.IDLE;
                // Setting the same state twice notifies twice, so listeners get no deduplication.
                GameStateHandler.Instance.State = GAMESTATES.IDLE;
                Assert.Equal(2, calls);
                Assert.False(GameStateHandler.IsIdling);

                GameStateHandler.Instance.State = GAMESTATES.CINEMATIC;
                Assert.True(GameStateHandler.IsIdling);
                // Is matches DIALOG_PLAYING while the state is CINEMATIC, so it covers more than
                // the exact value.
                Assert.True(GameStateHandler.Is(GAMESTATES.DIALOG_PLAYING));
            }
            finally
            {
                // StateChanged is static; a leftover listener would count calls in later tests.
                GameStateHandler.StateChanged -= listener;
            }
        }

        [Fact]
        public void DefaultFillsOnlyMissingValues()
        {
            // Default keeps the existing "volume", adds "pitch" as an int, and Get<float> still
            // reads it as 2.
            var filled = Params.Default(Params.Put("volume", 0.5f), "volume", 1f, "pitch", 2);

            Assert.Equal(0.5f, filled.Get<float>("volume"));
            Assert.Equal(2f, filled.Get<float>("pitch"));
            Assert.True(Params.Default(null, "keep", true).Get<bool>("keep"));
            // A missing key reads as the type's default.
            Assert.Equal(0, filled.Get<int>("missing"));
        }

        [Fact]
        public void ADispatchedEventReachesItsSubscription()
        {
            var received = new System.Collections.Generic.List<int>();
            var subscription = GameEventBus.Subscribe(GameEventBus.EventNames.SongSelected);
            subscription.On(p => received.Add(p.Get<int>("id")));

            GameEventBus.DispatchEvent(GameEventBus.EventNames.SongSelected, Params.Put("id", 2));
            GameEventBus.DispatchEvent(GameEventBus.EventNames.ResetSongPlayer);
            GameEventBus.DispatchEvent(GameEventBus.EventNames.COMBINE_FAIL);
            subscription.Off();
            // Sent after Off, so it must not arrive.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.SongSelected, Params.Put("id", 3));

            Assert.Equal(new[] { 2 }, received);
        }

        [Fact]
        public void SendersAndListenersOfOneEventMeetThroughAliases()
        {
            GameEventBus.EventNames heard = GameEventBus.EventNames.Invalid;
            var subscription = GameEventBus.Subscribe(GameEventBus.EventNames.COMBINE_FAIL);
            // INVENTORY_COMBINATION_FAILURE, COMBINE_FAIL and ItemCombinationFailed are equal
            // values, so a send under one name reaches a listener on another.
            subscription.On(p => heard = GameEventBus.EventNames.INVENTORY_COMBINATION_FAILURE);

            GameEventBus.DispatchEvent(GameEventBus.EventNames.ItemCombinationFailed, Params.Put("item1", 0, "item2", 1));
            subscription.Off();

            Assert.Equal(GameEventBus.EventNames.COMBINE_FAIL, heard);
        }

        [Fact]
        public void AnEventCallableMethodRunsByName()
        {
            var go = new GameObject("preview");
            var callable = go.AddComponent<ItemPreviewCallable>();
            string condition = null;
            var subscription = GameEventBus.Subscribe(GameEventBus.EventNames.ProcessItemPreview);
            subscription.On(p => condition = p.Get<string>("condition"));

            // The method is found by name on the object; the argument reaches the
            // ProcessItemPreview event as "condition".
            IEnumerator routine = EventCallableInvoker.Call(go, "ShowItemPreview", "I[3]>0");
            callable.StartCoroutine(routine);
            Frames(1);
            subscription.Off();

            Assert.Equal("I[3]>0", condition);
        }
    }
}
