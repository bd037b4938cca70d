/*
 * Renders small m3g scenes on a real XNA device and reads back the back buffer to check drawing,
 * texturing, fog, picking, animation, find and duplicate. One collection fixture makes a 320×240
 * game and binds the m3g Engine to its device. Each test builds its own Scene, renders it through
 * Graphics3D bound to that device, and samples pixels by coordinate. All tests share one device
 * and Engine, so they belong to the one "M3G device" collection. The fixture's disposal unbinds
 * the Engine and clears Graphics3D's static instance.
 */
using System;
using com.zenmetor.m3g;
using com.zenmetor.m3g.impl.engine;
using Microsoft.Xna.Framework;
using Xunit;
using XnaGraphics = Microsoft.Xna.Framework.Graphics;

namespace Tests.M3G
{
    /// <summary>
    /// One window and device for the whole collection; the m3g Engine is bound to it as the game binds it.
    /// </summary>
    public sealed class DeviceFixture : IDisposable
    {
        /// <summary>
        /// These sizes set the back buffer, the camera's aspect, the viewport and the pixel
        /// indexing in At, so the four stay in step.
        /// </summary>
        public const int Width = 320, Height = 240;

        sealed class HostGame : Game
        {
            public HostGame()
            {
                // The manager is not stored: its constructor registers it with the game, which
                // then creates a device with this back-buffer size.
                new GraphicsDeviceManager(this) { PreferredBackBufferWidth = Width, PreferredBackBufferHeight = Height };
            }
        }

        readonly HostGame game = new HostGame();
        public XnaGraphics.GraphicsDevice Device => game.GraphicsDevice;

        public DeviceFixture()
        {
            // The game's graphics device is made during the first frame; Engine.Initialize below
            // needs it.
            game.RunOneFrame();
            // Destroying first drops any Engine state bound earlier, so the Engine binds to this
            // device.
            Engine.Destroy();
            Engine.Initialize(game.GraphicsDevice, game.Content);
        }

        public void Dispose()
        {
            // The Engine is unbound before the game, and with it the device, is disposed.
            Engine.Destroy();
            // Graphics3D keeps the device it was made with; let a later device make a new one.
            typeof(Graphics3D).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            game.Dispose();
        }
    }

    [CollectionDefinition("M3G device")]
    public sealed class DeviceCollection : ICollectionFixture<DeviceFixture> { }

    [Collection("M3G device")]
    public sealed class M3gSceneTests
    {
        readonly DeviceFixture fx;
        public M3gSceneTests(DeviceFixture fx) { this.fx = fx; }

        /// <summary>
        /// A world with a camera at the origin, an ambient light, and a lit 2×2 red quad at z = -5 inside a group.
        /// </summary>
        sealed class Scene
        {
            public World World = new World();
            public Camera Camera = new Camera();
            public Group Group = new Group();
            public Mesh Mesh;
            public VertexBuffer Vertices = new VertexBuffer();

            public Scene()
            {
                // Aspect is 320/240 ≈ 1.333, with a 60° field of view, near plane 0.1 and far
                // plane 100.
                Camera.setPerspective(60f, (float)DeviceFixture.Width / DeviceFixture.Height, 0.1f, 100f);
                World.addChild(Camera);
                World.setActiveCamera(Camera);
                var background = new Background();
                // ARGB 0xFF0000FF is opaque blue, so pixels outside the quad read (0, 0, 255).
                background.setColor(unchecked((int)0xFF0000FF));
                World.setBackground(background);
                // Only an ambient light, so the material's ambient red shows whatever the normals
                // are.
                var light = new Light();
                light.setMode(Light.AMBIENT);
                World.addChild(light);

                // Four vertices of three components, two bytes each, filled from shorts; with
                // scale 1 and zero bias the corners are ±1, a 2×2 quad.
                var positions = new VertexArray(4, 3, 2);
                positions.SetValues(0, 4, new short[] { -1, -1, 0, 1, -1, 0, -1, 1, 0, 1, 1, 0 });
                Support.Vector bias = Support.Vector.Zero;
                Vertices.setPositions(positions, 1f, ref bias);
                var normals = new VertexArray(4, 3, 1);
                // One-byte components; 127 is the largest value, a +z normal facing the camera.
                normals.SetValues(0, 4, new sbyte[] { 0, 0, 127, 0, 0, 127, 0, 0, 127, 0, 0, 127 });
                Vertices.setNormals(normals);
                // One strip of 4 indices from 0 makes the quad's two triangles.
                var strips = new TriangleStripArray(0, new[] { 4 });
                var material = new Material();
                material.setColor(Material.AMBIENT, unchecked((int)0xFFFF0000));
                material.setColor(Material.DIFFUSE, unchecked((int)0xFFFF0000));
                var appearance = new Appearance();
                appearance.setMaterial(material);
                Mesh = new Mesh(Vertices, strips, appearance);
                // FindAndDuplicateKeepUserIdsAndShareData looks the mesh up by this ID.
                Mesh.setUserID(42);
                Group.addChild(Mesh);
                // The camera looks down -z, so the quad sits 5 units ahead, centred in the view.
                Group.setTranslation(0f, 0f, -5f);
                World.addChild(Group);
            }
        }

        Color[] Render(World world)
        {
            var g3d = Graphics3D.getInstance();
            g3d.setViewport(0, 0, DeviceFixture.Width, DeviceFixture.Height);
            g3d.bindTarget(fx.Device);
            // The target is released even when render throws, so the next Render can bind it
            // again.
            try { g3d.render(world); }
            finally { g3d.releaseTarget(); }
            var pixels = new Color[DeviceFixture.Width * DeviceFixture.Height];
            fx.Device.GetBackBufferData(pixels);
            return pixels;
        }

        /// <summary>
        /// Pixels are row-major: (2, 2) is index 2 × 320 + 2 = 642.
        /// </summary>
        static Color At(Color[] pixels, int x, int y) => pixels[y * DeviceFixture.Width + x];

        [Fact]
        public void RenderDrawsTheMeshOverTheBackground()
        {
            var scene = new Scene();
            var pixels = Render(scene.World);
            // At distance 5 the view's half-height is 5 × tan 30° ≈ 2.89 units, or 120 pixels, so
            // one unit is about 41.6 pixels and the quad covers about x 118..202 and y 78..162:
            // the centre lies on it, the corner on the background.
            Color corner = At(pixels, 2, 2), centre = At(pixels, DeviceFixture.Width / 2, DeviceFixture.Height / 2);
            Assert.Equal(new Color(0, 0, 255), corner);
            Assert.NotEqual(corner, centre);
            Assert.True(centre.R > 100 && centre.B < 50, centre.ToString());

            // Vertex colours added later reach the device buffer on the next render.
            var colors = new VertexArray(4, 3, 1);
            colors.SetValues(0, 4, new sbyte[] { 0, 127, 0, 0, 127, 0, 0, 127, 0, 0, 127, 0 });
            scene.Vertices.setColors(colors);
            // With the material gone the test expects the vertex colour itself at the centre.
            scene.Mesh.getAppearance(0).setMaterial(null);
            centre = At(Render(scene.World), DeviceFixture.Width / 2, DeviceFixture.Height / 2);
            Assert.True(centre.G > 100 && centre.R < 50, centre.ToString());

            // So do later writes into an array the buffer already holds.
            colors.SetValues(0, 4, new sbyte[] { 127, 127, 0, 127, 127, 0, 127, 127, 0, 127, 127, 0 });
            centre = At(Render(scene.World), DeviceFixture.Width / 2, DeviceFixture.Height / 2);
            Assert.True(centre.R > 100 && centre.G > 100 && centre.B < 50, centre.ToString());
        }

        [Fact]
        public void RenderMapsTheTextureThroughTexCoords()
        {
            var scene = new Scene();
            var texcoords = new VertexArray(4, 2, 1);
            // Vertex (-1,-1) gets (0,1), (1,-1) gets (1,1), (-1,1) gets (0,0) and (1,1) gets
            // (1,0), so s runs from 0 at the quad's left edge to 1 at its right.
            texcoords.SetValues(0, 4, new sbyte[] { 0, 1, 1, 1, 0, 0, 1, 0 });
            Support.Vector bias = Support.Vector.Zero;
            scene.Vertices.setTextureCoordinates(0, texcoords, 1f, ref bias);
            var appearance = scene.Mesh.getAppearance(0);
            // Without a material the texture's colour is checked as it is.
            appearance.setMaterial(null);

            // RGB pixels, and one index byte a pixel into an RGB palette alike: red, then green.
            foreach (var image in new[] { new Image2D(Image2D.RGB, 2, 1, new byte[] { 255, 0, 0, 0, 255, 0 }),
                                          new Image2D(Image2D.RGB, 2, 1, new byte[] { 0, 1 }, new byte[] { 255, 0, 0, 0, 255, 0 }) })
            {
                appearance.setTexture(0, new com.zenmetor.m3g.Texture2D(image));
                var pixels = Render(scene.World);
                // x 140 and 180 lie either side of the centre 160, inside the quad (about
                // 118..202), so each samples one of the two texels.
                Color left = At(pixels, 140, 120), right = At(pixels, 180, 120);
                Assert.True(left.R > 200 && left.G < 50, left.ToString());
                Assert.True(right.G > 200 && right.R < 50, right.ToString());
            }

            // Luminance gives grey levels, from the pixels and from a palette alike.
            foreach (var grey in new[] { new Image2D(Image2D.LUMINANCE, 2, 1, new byte[] { 0, 128 }),
                                         new Image2D(Image2D.LUMINANCE, 2, 1, new byte[] { 1, 0 }, new byte[] { 128, 0 }) })
            {
                appearance.setTexture(0, new com.zenmetor.m3g.Texture2D(grey));
                var pixels = Render(scene.World);
                Color left = At(pixels, 140, 120), right = At(pixels, 180, 120);
                Assert.True(left.R < 30 && left.G < 30 && left.B < 30, left.ToString());
                // 128 must come out as an equal grey on all three channels, within 100..160.
                Assert.True(right.R > 100 && right.R < 160 && right.G == right.R && right.B == right.R, right.ToString());
            }
        }

        [Fact]
        public void FoggedSpriteLeavesTheBackgroundImageUnfogged()
        {
            var scene = new Scene();
            var background = new Background();
            background.setImage(new Image2D(Image2D.RGB, 1, 1, new byte[] { 0, 0, 255 }));
            scene.World.setBackground(background);
            var fog = new Fog();
            // Linear fog is full from distance 2, and the sprite at z -3 is beyond it, so the
            // sprite is fully fogged.
            fog.setLinear(1f, 2f);
            // The fog is red, so any fogging that leaked to the background would turn the blue
            // corner red.
            fog.setColor(0xFF0000);
            var appearance = new Appearance();
            appearance.setFog(fog);
            var sprite = new Sprite3D(false, new Image2D(Image2D.RGB, 1, 1, new byte[] { 255, 255, 255 }), appearance);
            sprite.setTranslation(0f, 0f, -3f);
            scene.World.addChild(sprite);

            // The sprite, drawn after the background, fogs itself but not the next frame's background.
            Assert.Equal(new Color(0, 0, 255), At(Render(scene.World), 2, 2));
            Assert.Equal(new Color(0, 0, 255), At(Render(scene.World), 2, 2));
        }

        [Fact]
        public void PickThroughTheCameraHitsTheMeshAndMissesBesideIt()
        {
            var scene = new Scene();
            var ri = new RayIntersection();
            // The ray through the view's centre meets the quad at z -5.
            Assert.True(scene.World.pick(-1, 0.5f, 0.5f, scene.Camera, ri));
            Assert.Same(scene.Mesh, ri.getIntersected());
            // Through a camera the distance runs from 0 at the near plane to 1 at the far plane.
            Assert.InRange(ri.getDistance(), 0.04f, 0.06f);
            // A point near the top-left corner of the view lies well outside the quad.
            Assert.False(scene.World.pick(-1, 0.05f, 0.05f, scene.Camera, new RayIntersection()));
        }

        [Fact]
        public void AnimationTrackMovesTheGroupAtAnimateTime()
        {
            var scene = new Scene();
            var sequence = new KeyframeSequence(2, 3, KeyframeSequence.LINEAR);
            // The group's translation runs linearly from x 0 at time 0 to x 2 at time 1000.
            sequence.setKeyframe(0, 0, new[] { 0f, 0f, -5f });
            sequence.setKeyframe(1, 1000, new[] { 2f, 0f, -5f });
            sequence.setDuration(1000);
            var track = new AnimationTrack(sequence, AnimationTrack.TRANSLATION);
            track.setController(new AnimationController());
            scene.Group.addAnimationTrack(track);

            // At 500, halfway, x is 0 + (2 - 0) × 0.5 = 1.
            scene.World.animate(500);
            var xyz = new float[3];
            scene.Group.getTranslation(xyz);
            Assert.Equal(1f, xyz[0], 3);
            Assert.Equal(-5f, xyz[2], 3);

            // The quad moved right of centre: the ray through the middle of the view now misses.
            scene.World.animate(1000);
            // At 1000 the group is at x 2, so the quad covers x 1..3 and the ray along x 0 misses
            // it.
            Assert.False(scene.World.pick(-1, 0.5f, 0.5f, scene.Camera, new RayIntersection()));
        }

        [Fact]
        public void FindAndDuplicateKeepUserIdsAndShareData()
        {
            var scene = new Scene();
            Assert.Same(scene.Mesh, scene.World.find(42));
            // No node carries ID 7, so find returns null.
            Assert.Null(scene.World.find(7));

            // The copy keeps user ID 42 but is a new mesh; its vertex buffer and appearance are
            // the same objects as the source's.
            var copy = (Group)scene.Group.duplicate();
            var copiedMesh = Assert.IsType<Mesh>(copy.find(42));
            Assert.NotSame(scene.Mesh, copiedMesh);
            Assert.Same(scene.Vertices, copiedMesh.getVertexBuffer());
            Appearance original = scene.Mesh.getAppearance(0);
            Assert.Same(original, copiedMesh.getAppearance(0));
            // Replacing the copy's appearance slot leaves the source's slot untouched.
            copiedMesh.setAppearance(0, new Appearance());
            Assert.Same(original, scene.Mesh.getAppearance(0));
            var xyz = new float[3];
            copy.getTranslation(xyz);
            // The group's translation is copied with it.
            Assert.Equal(-5f, xyz[2]);
        }

        [Fact]
        public void FullObjectDuplicateLeavesTheSourceMaterialItsAnimation()
        {
            var scene = new Scene();
            var sequence = new KeyframeSequence(2, 3, KeyframeSequence.LINEAR);
            sequence.setKeyframe(0, 0, new[] { 1f, 0f, 0f });
            // Diffuse goes from red (1, 0, 0) at time 0 to green (0, 1, 0) at time 1000.
            sequence.setKeyframe(1, 1000, new[] { 0f, 1f, 0f });
            sequence.setDuration(1000);
            var track = new AnimationTrack(sequence, AnimationTrack.DIFFUSE_COLOR);
            track.setController(new AnimationController());
            Material material = scene.Mesh.getAppearance(0).getMaterial();
            material.addAnimationTrack(track);

            // The result is discarded; the test looks only at the source material and its track.
            SwerveHelper.FullObjectDuplicate(scene.Group);
            scene.World.animate(1000);
            // The source's track still turns its red diffuse (ARGB) green.
            int diffuse = material.getColor(Material.DIFFUSE);
            // In ARGB, bits 16..23 are red and 8..15 green: at time 1000 red must be below 50 and
            // green above 200.
            Assert.True((diffuse >> 16 & 0xFF) < 50 && (diffuse >> 8 & 0xFF) > 200, diffuse.ToString("X8"));
        }

        [Fact]
        public void DisposingACopyOfAnImmutableImageOrItsSourceLeavesTheOtherDrawing()
        {
            var scene = new Scene();
            var background = new Background();
            scene.World.setBackground(background);
            var image = new Image2D(Image2D.RGB, 1, 1, new byte[] { 0, 255, 0 });

            ((Image2D)image.duplicate()).Dispose();
            background.setImage(image);
            Assert.Equal(new Color(0, 255, 0), At(Render(scene.World), 2, 2));

            var copy = (Image2D)image.duplicate();
            // Now the source is disposed and its copy drawn instead.
            image.Dispose();
            background.setImage(copy);
            Assert.Equal(new Color(0, 255, 0), At(Render(scene.World), 2, 2));
        }
    }
}
