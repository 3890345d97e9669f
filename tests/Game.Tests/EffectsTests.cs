/*
 * Builds each visual effect component on fresh objects in a map scene, steps frames and checks the
 * textures, material property blocks, scales and text meshes it produces. Several tests switch the
 * screen to 1280 by 720 part-way to prove that render textures, sprites and scales follow the new
 * size, and Dispose sets it back to 1920 by 1080. Effects started by scripts run through map
 * events built with XmlScriptTests.MapEvent. A trailing eval in those scripts sets a variable,
 * which shows when the commands before it have finished. The Block and Height helpers read
 * per-renderer properties and per-character quads for the assertions.
 */
using System.Linq;
using com.cortastudios.DynamicColorCorrection;
using Game.Effects;
using Game.Effects.Text;
using Game.Effects.Waving;
using Game.UI;
using Game.UI.Effects;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The visual effects: mirrors, masks, screen textures, tweens called by scripts, the tutorial spotlight, text animations.</summary>
    public class EffectsTests : MapSceneTest
    {
        /// <summary>
        /// Restores the full-HD screen before the base teardown, because several tests end at 1280
        /// by 720 while the first checks of each test assume 1920 by 1080.
        /// </summary>
        public override void Dispose()
        {
            Screen.SetResolution(1920, 1080, true);
            base.Dispose();
        }

        /// <summary>
        /// Copies the renderer's current property block into a fresh block and hands it to the
        /// reader, so assertions see the values set on that renderer rather than on its shared
        /// material.
        /// </summary>
        static T Block<T>(Renderer renderer, System.Func<MaterialPropertyBlock, T> read)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return read(block);
        }

        /// <summary>
        /// A square sprite over a blank texture of the given size, pivoted at its centre.
        /// </summary>
        static Sprite Blank(int size) => Sprite.Create(new Texture2D(size, size), new Rect(0, 0, size, size), Vector2.one * 0.5f);

        /// <summary>The height of a character's quad in the text's mesh, as drawn.</summary>
        static float Height(TMP_Text text, int index)
        {
            // TextMeshPro keeps four vertices per character, starting with bottom-left then
            // top-left, so the difference of the first two y values is the quad's drawn height;
            // only the first mesh, that of the main font, is read.
            var v = text.textInfo.meshInfo[0].vertices;
            return v[index * 4 + 1].y - v[index * 4].y;
        }

        [Fact]
        public void TheMirrorShowsTheCameraImageEveryFrameAndFollowsTheScreenSize()
        {
            var camera = new GameObject("Reflection camera").AddComponent<Camera>();
            var mirror = new GameObject("Mirror").AddComponent<CameraToSprite>();
            // The camera is given through the field, so the mirror reads back from that camera's
            // target texture.
            Set(mirror, "Camera", camera);
            Frames(4);
            var texture = mirror.GetComponent<SpriteRenderer>().sprite.texture;
            Assert.Equal((1920, 1080), (camera.targetTexture.width, camera.targetTexture.height));
            // Four frames must yield at least three texture updates, which is what showing the
            // image every frame means here.
            Assert.True(texture.updateCount >= 3, "the read-back pixels are applied each frame");
            // The expected y scale is 10 divided by the screen height in hundreds of pixels: 1080
            // gives 10 / 10.8 ≈ 0.926, and after the change to 720 it is 10 / 7.2 ≈ 1.389, both
            // checked to three decimals.
            Assert.Equal(10f / 10.8f, mirror.transform.localScale.y, 3);

            Screen.SetResolution(1280, 720, true);
            // The count is taken before the resize, so the last check proves the texture is still
            // refreshed after the target is rebuilt at 720 pixels high.
            uint shown = texture.updateCount;
            Frames(3);
            Assert.Equal(720, camera.targetTexture.height);
            Assert.Equal(720f, mirror.GetComponent<SpriteRenderer>().sprite.rect.height);
            Assert.Equal(10f / 7.2f, mirror.transform.localScale.y, 3);
            Assert.True(texture.updateCount > shown);
        }

        [Fact]
        public void AScriptTweensTheColourCorrectionAndAShaderParameterAndWaitsForThem()
        {
            var grade = new GameObject("Grade");
            var animator = grade.AddComponent<ColorCorrectionAnimator>();
            var curves = grade.GetComponent<ColorCurvesManager>();
            // Factor starts at 0.8, so a value near 0.5 can only come from the tween, which goes
            // From 0 To 1 over one second.
            curves.Factor = 0.8f;
            animator.Animations = new[] { new ColorCorrectionAnimation { Reference = curves, Name = "dusk", From = 0, To = 1, Time = 1 } };
            var lamp = new GameObject("Lamp");
            var renderer = lamp.AddComponent<SpriteRenderer>();
            lamp.AddComponent<ShaderOptionsHelper>();
            lamp.AddComponent<ShaderOptionsAnimator>().Animations = new[]
            {
                new ShaderOptionsAnimation { Name = "glow", ParameterName = "_Glow", Time = 0.5f, To = new NumericType { Type = SupportedTypes.Float, FloatValue = 2 } }
            };
            // The page runs its calls in order and each one waits for its animation: dusk takes 1
            // s (60 frames), glow then takes 0.5 s (30 frames), and the eval runs only after both.
            var mapEvent = XmlScriptTests.MapEvent("<page><call target='grade' method='AnimateColorCorrection'>dusk</call>" +
                "<call target='lamp' method='PlayShaderAnimation'>glow</call><eval>V[50]=1</eval></page>", ("grade", grade), ("lamp", lamp));
            // Two frames let the new components start before the event runs.
            Frames(2);

            mapEvent.Run();
            Frames(30);
            // Trace: 30 frames are half of dusk's 60, so Factor lies near 0.5.
            Assert.InRange(curves.Factor, 0.4f, 0.6f);
            // At 75 frames dusk is done and glow is 15 of its 30 frames in, so _Glow is partway to
            // 2 and V[50] is still 0; at 105 frames both are done and the eval has set V[50].
            Frames(45);
            Assert.Equal(1f, curves.Factor);
            Assert.InRange(renderer.material.GetFloat("_Glow"), 0.1f, 1.9f);
            Assert.True(Holds("V[50]==0"));
            Frames(30);
            Assert.Equal(2f, renderer.material.GetFloat("_Glow"));
            Assert.True(Holds("V[50]==1"));
        }

        [Fact]
        public void TheMaskedSpriteCoversTheScreenAndReadsTheMaskCameraTexture()
        {
            MakeCamera();
            var maskCamera = new GameObject("Mask camera").AddComponent<DynamicMaskCamera>();
            // With quality 0.5 the mask texture is half the screen size: 1920 by 1080 gives 960 by
            // 540, and after the resize 1280 gives 640.
            Set(maskCamera, "quality", 0.5f);
            var fog = new GameObject("Fog").AddComponent<SpriteRenderer>();
            fog.sprite = Blank(100);
            fog.gameObject.AddComponent<DynamicMasked>();
            var debug = new GameObject("Mask debug").AddComponent<DynamicMaskDebug>().GetComponent<SpriteRenderer>();
            Frames(2);

            Assert.Equal((960, 540), (maskCamera.RenderTexture.width, maskCamera.RenderTexture.height));
            // The debug sprite shows the camera's readable Texture, which is a different object
            // from RenderTexture, so its size is checked on its own.
            Assert.Same(maskCamera.Texture, debug.sprite.texture);
            Assert.Equal(540, debug.sprite.texture.height);
            // The fog receives the mask render texture and its own position through its property
            // block, which Block reads.
            Assert.Same(maskCamera.RenderTexture, Block(fog, b => b.GetTexture("_MaskTex")));
            Assert.Equal(-2f, Block(fog, b => b.GetVector("_Position")).x, 2);
            // For a 1080-pixel-high screen the expected y scale is 10 * 1084 / 1080 ≈ 10.037.
            Assert.Equal(10f * 1084f / 1080f, fog.transform.localScale.y, 3);

            Screen.SetResolution(1280, 720, true);
            Frames(2);
            Assert.Equal(640, maskCamera.RenderTexture.width);
            Assert.Equal(640, debug.sprite.texture.width);
            // After the resize the fog's block must point at the newly built render texture, not
            // at the one it got first.
            Assert.Same(maskCamera.RenderTexture, Block(fog, b => b.GetTexture("_MaskTex")));
        }

        [Fact]
        public void EachListedCameraRendersIntoAScreenTextureThatTheUIShowsAndMasksWith()
        {
            MakeCamera();
            var uiCamera = new GameObject("Characters camera").AddComponent<Camera>();
            var providerObject = new GameObject("Render textures");
            // The provider stays inactive while its camera list is set, so the list is already in
            // place when it wakes.
            providerObject.SetActive(false);
            Set(providerObject.AddComponent<RenderTextureProvider>(), "cameras", new[] { uiCamera });
            providerObject.SetActive(true);
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            var view = Child(canvas, "View");
            ((RectTransform)view.transform).sizeDelta = new Vector2(1440, 1080);
            var raw = view.AddComponent<RawImageUVAdapt>().GetComponent<RawImage>();
            var maskObject = Child(canvas, "Mask");
            // The mask material is assigned before RenderTextureMask wakes, because the test
            // expects that material to receive the texture as _MaskTex.
            maskObject.SetActive(false);
            var image = maskObject.AddComponent<Image>();
            image.material = new Material(Shader.Find("UI/Mask"));
            maskObject.AddComponent<RenderTextureMask>();
            maskObject.SetActive(true);
            Frames(2);

            var texture = uiCamera.targetTexture;
            Assert.Equal((1920, 1080), (texture.width, texture.height));
            Assert.Same(texture, raw.texture);
            Assert.Same(texture, image.material.GetTexture("_MaskTex"));
            // The 1440-wide view on a 1920-wide screen shows 1440 / 1920 = 0.75 of the texture's
            // width, centred, so the uv rect starts at (1 - 0.75) / 2 = 0.125.
            Assert.Equal(new Rect(0.125f, 0, 0.75f, 1), raw.uvRect);

            Screen.SetResolution(1280, 720, true);
            Frames(1);
            // One frame after the resize the camera has a new 1280-wide target, and both the
            // RawImage and the mask material have been moved to it.
            Assert.Equal(1280, uiCamera.targetTexture.width);
            Assert.Same(uiCamera.targetTexture, raw.texture);
            Assert.Same(uiCamera.targetTexture, image.material.GetTexture("_MaskTex"));
        }

        [Fact]
        public void MasksFollowTheLinkedRendererAndWavingSpritesFeedTheirShader()
        {
            var granny = new GameObject("Granny").AddComponent<SpriteRenderer>();
            granny.sortingLayerName = "Characters";
            granny.sortingOrder = 5;
            var front = new GameObject("Front").AddComponent<MeshRenderer>();
            var back = new GameObject("Back").AddComponent<MeshRenderer>();
            var shadow = new GameObject("Shadow");
            Set(shadow.AddComponent<MeshMaskLinkToRenderer>(), "Renderer", granny);
            var meshMask = shadow.GetComponent<MeshMask>();
            Set(meshMask, "frontRenderer", front);
            Set(meshMask, "backRenderer", back);
            Set(meshMask, "cutoff", 0.3f);
            var spriteMask = new GameObject("Window");
            Set(spriteMask.AddComponent<SpriteMaskLinkToRenderer>(), "Renderer", granny);
            var flag = new GameObject("Flag");
            var flagRenderer = flag.AddComponent<MeshRenderer>();
            flag.AddComponent<SpriteWaving>().WaveSpeed = 2f;
            var sprite = Blank(64);
            flag.AddComponent<SpriteMesh>().Sprite = sprite;
            // One frame lets the links copy the first sorting; the order then changes from 5 to 8
            // to prove that they keep following.
            Frames(1);

            granny.sortingOrder = 8;
            Frames(1);
            // With the linked renderer at order 8, the mesh mask puts its front renderer one above
            // (9) and its back renderer one below (7), on the same sorting layer.
            Assert.Equal(("Characters", 9, 7), (front.sortingLayerName, front.sortingOrder, back.sortingOrder));
            Assert.Equal(0.3f, Block(front, b => b.GetFloat("_Cutoff")));
            var mask = spriteMask.GetComponent<SpriteMask>();
            Assert.True(mask.isCustomRangeActive);
            // The sprite mask gets a custom range around the same order, from 7 at the back to 9
            // at the front, on the linked renderer's layer.
            Assert.Equal((granny.sortingLayerID, 7, 9), (mask.backSortingLayerID, mask.backSortingOrder, mask.frontSortingOrder));
            // The waving sprite writes its speed of 2, a wave width of 0.25 and the sprite's
            // texture into its renderer's property block.
            Assert.Equal(2f, Block(flagRenderer, b => b.GetFloat("_WaveSpeed")));
            Assert.Equal(0.25f, Block(flagRenderer, b => b.GetFloat("_WaveSizeX")));
            Assert.Same(sprite.texture, Block(flagRenderer, b => b.GetTexture("_MainTex")));
        }

        [Fact]
        public void TheHorrorEffectShakesAndScramblesTheBalloonTextUntilItCloses()
        {
            MakeCamera();
            var messages = Messages();
            var effects = messages.gameObject.AddComponent<MessageBalloonEffects>();
            var settings = new TextHorrorSettings { space = 12, randomizeTexts = true };
            Set(effects, "horrorSettings", new HorrorSettings { PrimarySettings = settings, SecondarySettings = settings, PrimaryColor = Color.red, fontSizeScale = 0.5f });
            var mapEvent = XmlScriptTests.MapEvent("<page><dialogue>Get out of my house</dialogue><eval>V[53]=1</eval></page>");
            Frames(2);
            var balloon = messages.Message.GetComponent<BalloonMessageController>();
            float size = balloon.TextMesh.fontSize;

            // The effect is invoked by name as an event callable before the dialogue runs, so the
            // balloon opens with the effect active.
            effects.StartCoroutine(EventCallableInvoker.Call(messages.gameObject, "HorrorEffect", null));
            mapEvent.Run();
            Frames(30);
            var copies = balloon.GetComponentsInChildren<TextHorrorAnimation>();
            // One animated copy of the text for the primary settings and one for the secondary
            // settings.
            Assert.Equal(2, copies.Length);
            var primary = copies.Select(c => c.GetComponent<TextMeshProUGUI>()).First(t => t.color == Color.red);
            // While the copies draw, the original text is hidden at alpha 0 and its size is scaled
            // by fontSizeScale 0.5.
            Assert.Equal(0f, balloon.TextMesh.alpha);
            Assert.Equal(size * 0.5f, balloon.TextMesh.fontSize);
            // Space 12 makes the copy's text start with a monospace tag of 12; randomizeTexts
            // reorders the letters, so the next check sorts both sides and compares letters only,
            // skipping spaces and tags.
            Assert.StartsWith("<mspace=12>", primary.text);
            Assert.Equal("Getoutofmyhouse".OrderBy(c => c), primary.text.StripMonospace().Where(char.IsLetter).OrderBy(c => c));
            // A vertex that moves over three frames shows that the copy is shaking.
            float x = primary.textInfo.meshInfo[0].vertices[0].x;
            Frames(3);
            Assert.NotEqual(x, primary.textInfo.meshInfo[0].vertices[0].x);

            // The click closes the balloon, after which the trailing eval sets V[53].
            Click();
            Frames(40);
            Assert.True(Holds("V[53]==1"));
            // Reset removes both copies and restores the original text's alpha of 1 and its saved
            // font size.
            effects.StartCoroutine(EventCallableInvoker.Call(messages.gameObject, "ResetBalloonEffects", null));
            Frames(2);
            Assert.Empty(balloon.GetComponentsInChildren<TextHorrorAnimation>());
            Assert.Equal((1f, size), (balloon.TextMesh.alpha, balloon.TextMesh.fontSize));
        }

        [Fact]
        public void TheNamedTextAnimationsTypeAndGrowTheLettersAndResetShowsThemAll()
        {
            var text = new GameObject("Title", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            text.text = "Hello";
            var animations = text.gameObject.AddComponent<TextMeshProAnimations>();
            var typing = text.gameObject.AddComponent<BaseLetteringTextAnimation>();
            var growing = text.gameObject.AddComponent<BaseScaleLetteringTextAnimation>();
            // Play and Reset look animations up by the names given in this dictionary.
            var dictionary = new ComponentDictionary { ["type"] = typing, ["grow"] = growing };
            Set(animations, "Animations", dictionary);
            Frames(1);
            // Forcing a mesh update fills textInfo before Play and Height read it.
            text.ForceMeshUpdate();

            var run = animations.StartCoroutine(animations.Play("type"));
            Frames(13);
            // After 13 frames the typing has revealed 2 of the 5 letters of "Hello"; Reset, called
            // after the coroutine is stopped, shows all 5.
            Assert.Equal(2, text.maxVisibleCharacters);
            animations.StopCoroutine(run);
            animations.Reset("type");
            Assert.Equal(5, text.maxVisibleCharacters);

            animations.StartCoroutine(animations.Play("grow"));
            Frames(2);
            // Two frames into the grow the first letter is already taller than the last one, which
            // has not started; 20 frames later all letters have the same height.
            Assert.True(Height(text, 0) > Height(text, 4));
            Frames(20);
            Assert.Equal(Height(text, 0), Height(text, 4));
        }
    }
}
