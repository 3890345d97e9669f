// The program's start. No registry serves the Unity engine, so this does the engine's part and no more: it makes the boot
// scene's object (InitController with its VideoPlayer, AudioSource and one intro video), runs the frame loop, prints what
// happens, and exits once InitController has loaded the first scene. `--skip` presses the primary button during the intro.
using System;
using System.Linq;
using Game.Achievements;
using Game.Audio;
using Game.Effects.PostProcessing;
using Game.UI;
using Game.Utilities;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

static class Program
{
    /// <summary>
    /// One step is a sixtieth of a second, so the loop gives up after about 3600 frames, or 60
    /// seconds of engine time.
    /// </summary>
    const float FrameTime = 1f / 60f;
    const float MaxSeconds = 60f;

    static int Main(string[] args)
    {
        bool skip = args.Contains("--skip");
        string loaded = null;
        // The handler only records the name, and the loop checks it after each step, so a load is
        // reported on the frame it happened.
        SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;

        var boot = new GameObject("InitController");
        // The object stays inactive until its fields are filled by reflection, so its components
        // are activated only with the video, player and audio source in place.
        boot.SetActive(false);
        var player = boot.AddComponent<VideoPlayer>();
        var audio = boot.AddComponent<AudioSource>();
        var init = boot.AddComponent<InitController>();
        var intro = new VideoClip { name = "Intro", length = 3 };
        var video = new VideoInfo();
        Set(video, "clip", intro);
        Set(init, "videos", new[] { video });
        Set(init, "player", player);
        Set(init, "audio", audio);
        Console.WriteLine($"[host] boot scene '{SceneManager.GetActiveScene().name}': InitController with a VideoPlayer, an AudioSource and the intro video '{intro.name}' ({intro.length} s)");
        boot.SetActive(true);

        bool servicesShown = false, wasPlaying = false, skipped = false;
        for (int frame = 1; frame * FrameTime <= MaxSeconds; frame++)
        {
            // With --skip, the press happens once, on the first frame where the intro has been
            // playing for over a second. On the next frame press is false, so the button is
            // released, and skipped keeps it from being pressed again.
            bool press = skip && wasPlaying && !skipped && player.time > 1;
            EngineLoop.SetMouseButton(0, press);
            skipped |= press;
            EngineLoop.Step(FrameTime);
            // The services are reported once, after the first step. A service that is not awake
            // gives null from Up, and the Where drops it.
            if (!servicesShown)
            {
                servicesShown = true;
                var steam = GlobalBehaviour<SaveSyncManager>.IsAwake ? SaveSyncManager.Instance.GetComponent<SteamStorageManager>() : null;
                Console.WriteLine($"[frame {frame}] services started: save service (file strategy" + (steam ? ", Steam copy of " + string.Join(" ", steam.SaveKeys) : "") + "), " + string.Join(", ", new[]
                {
                    Up<CursorHelper>(GlobalBehaviour<CursorHelper>.IsAwake), Up<BackgroundBlurEffect>(GlobalBehaviour<BackgroundBlurEffect>.IsAwake),
                    Up<AudioManager>(GlobalBehaviour<AudioManager>.IsAwake), $"VSync {QualitySettings.vSyncCount}",
                    Up<JoypadStateManager>(Global<JoypadStateManager>.IsAwake), Up<AchievementsManager>(Global<AchievementsManager>.IsAwake)
                }.Where(s => s != null)));
            }
            // A line is printed only when isPlaying changes. A stop after the press is printed as
            // skipped, otherwise as ended.
            if (player.isPlaying != wasPlaying)
            {
                wasPlaying = player.isPlaying;
                Console.WriteLine($"[frame {frame}] intro video '{intro.name}' " + (wasPlaying ? "playing" : skipped ? "skipped by the primary button" : "ended"));
            }
            if (loaded != null)
            {
                Console.WriteLine($"[frame {frame}] scene loaded: {loaded} ({Time.time:0.00} s)");
                // The exit code is 0 only when the first scene loaded is TitleScreen. Any other
                // scene, or running out of time, gives 1.
                return loaded == "TitleScreen" ? 0 : 1;
            }
        }
        Console.WriteLine("[host] the first scene did not load");
        return 1;
    }

    static string Up<T>(bool awake) => awake ? typeof(T).Name : null;

    /// <summary>
    /// The search walks the type and then each base type with DeclaredOnly, so a private field
    /// declared on a base class is still found. The first match is set, and a name found nowhere
    /// throws MissingFieldException.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
