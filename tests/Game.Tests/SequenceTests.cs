/*
 * Checks components that run timed steps: the ConfirmationDialog's show and hide sequences, the
 * JoypadControls fade with its before and after events, and a YarnThread waiting for its FadeOut
 * clip. Each test sets private fields through Set and logs from listeners. It then advances a
 * chosen number of frames, so a delay can be shown unfinished at one count and finished at a later
 * one. For example, the 0.5 s step has not run after 20 frames but has after 40.
 */
using System;
using System.Collections.Generic;
using Game.Songs.Children;
using Game.UI;
using Game.UI.TitleScreen;
using Game.Utilities;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    /// <summary>Inspector sequences, mixed step sequences and animations played to their end.</summary>
    public class SequenceTests : EngineTest
    {
        /// <summary>
        /// The step's only effect is adding an entry to the log, so the log shows when the sequence
        /// reaches it.
        /// </summary>
        static UnityEventSequence.Step Raise(List<string> log, string entry)
        {
            var step = new UnityEventSequence.Step();
            step.Event.AddListener(() => log.Add(entry));
            return step;
        }

        [Fact]
        public void TheConfirmationDialogRunsItsSequencesStepByStepAndGivesTheAnswer()
        {
            var log = new List<string>();
            var figure = new GameObject("figure");
            var skeleton = figure.AddComponent<Spine.Unity.SkeletonMecanim>();
            figure.AddComponent<SkeletonAlphaCallable>();
            var container = new GameObject("container");
            container.SetActive(false);
            var dialog = new GameObject("dialog").AddComponent<ConfirmationDialog>();
            var show = new UnityEventSequence();
            // The show sequence logs "shown" and then waits 0.5 s. It calls SetSkeletonAlpha on
            // the figure with the text argument "0.25". It ends with an empty step whose listener
            // logs the alpha at that moment, which proves the second step finished before the
            // third began.
            show.Steps = new[]
            {
                Raise(log, "shown"),
                new UnityEventSequence.Step { Delay = 0.5f, Target = figure, Method = "SetSkeletonAlpha", Argument = "0.25" },
                new UnityEventSequence.Step(),
            };
            // Invariant formatting keeps 0.25 written with a dot under any culture, matching the
            // expected "alpha 0.25".
            show.Steps[2].Event.AddListener(() => log.Add(FormattableString.Invariant($"alpha {skeleton.Skeleton.A}")));
            var hide = new UnityEventSequence();
            hide.Steps = new[] { Raise(log, "hidden") };
            Set(dialog, "Container", container);
            Set(dialog, "ShowSequence", show);
            Set(dialog, "HideSequence", hide);

            var answer = ConfirmationDialog.Instance.Show();
            Frames(20);
            Assert.True(container.activeSelf);
            Assert.Equal(new[] { "shown" }, log);
            // After 20 frames only the first step has run, so the alpha is still 1.
            Assert.Equal(1f, skeleton.Skeleton.A);

            Frames(20);
            Assert.Equal(0.25f, skeleton.Skeleton.A);
            // Cancel runs the hide sequence and deactivates the container, and the answer's Value
            // becomes Cancel.
            dialog.OnCancel();
            Frames(3);

            Assert.Equal(new[] { "shown", "alpha 0.25", "hidden" }, log);
            Assert.False(container.activeSelf);
            Assert.Equal(DialogResult.Cancel, answer.Value);
        }

        [Fact]
        public void JoypadControlsTurnInteractiveOnlyAfterTheFadeAndTheAfterShowEvent()
        {
            var controls = new GameObject("controls").AddComponent<JoypadControls>();
            var group = controls.GetComponent<CanvasGroup>();
            group.alpha = 0;
            group.interactable = false;
            var seen = new List<string>();
            var before = new UnityEvent();
            before.AddListener(() => seen.Add("before " + group.alpha));
            var after = new UnityEvent();
            after.AddListener(() => seen.Add("after " + group.alpha + " " + group.interactable));
            Set(controls, "OnBeforeShow", before);
            Set(controls, "OnAfterShow", after);
            // One frame lets Unity's start-up callbacks run before Show is called.
            Frames(1);

            controls.Show();
            Frames(15);
            Assert.Equal(new[] { "before 0" }, seen);
            Assert.False(group.interactable);

            Frames(20);
            // OnAfterShow sees alpha 1 but interactable still False. The group becomes
            // interactable only after those listeners have run.
            Assert.Equal(new[] { "before 0", "after 1 False" }, seen);
            Assert.True(group.interactable);
        }

        [Fact]
        public void AYarnThreadHidesOnlyWhenItsFadeOutStateHasEnded()
        {
            var thread = new GameObject("thread").AddComponent<YarnThread>();
            var clips = new[] { new AnimationClip { name = "FadeOut", length = 1f } };
            thread.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
            var group = thread.GetComponent<CanvasGroup>();
            // Sent by message, the same way the component would be reached on pool activation.
            thread.SendMessage("OnPoolActivate", false);
            Frames(1);
            Assert.Equal(1f, group.alpha);

            YarnThreadController.OnClear();
            Frames(50);
            // The FadeOut clip lasts 1 s. Fifty frames after OnClear the thread is still visible,
            // and it hides only once the clip has ended.
            Assert.Equal(1f, group.alpha);

            Frames(15);
            Assert.Equal(0f, group.alpha);
        }
    }
}
