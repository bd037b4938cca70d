using System.Collections.Generic;
using com.zenmetor.m3g;
using Xunit;

namespace Tests.M3G
{
    [Collection("M3G device")]
    public sealed class BuiltSceneTests
    {
        static int Id(string name) => SwerveHelper.Id(name);

        /// <summary>
        /// The hunt's location world, written at build time from Content/build/m3g, loads through Loader.load with the
        /// nodes the hunt looks up: its active camera, the pickable fire geometry, the sky box's six appearances, the cover
        /// animation's controller and the AI map's points with their user parameters (ASCII digits).
        /// </summary>
        [Fact]
        public void BuiltLocationLoadsWithTheNodesTheHuntFinds()
        {
            World world = (World)Loader.load("Content/res/m3g/location_monument_sq")[0];

            Camera camera = (Camera)world.find(Id("Camera01"));
            Assert.Same(camera, world.getActiveCamera());
            Assert.IsType<Group>(world.find(Id("RootNode")));
            Assert.IsType<Group>(world.find(Id("worldTransform")));
            Assert.Equal(6, ((Mesh)world.find(Id("SkyBoxMaterialDummy"))).getSubmeshCount());
            Assert.IsType<AnimationController>(world.find(Id("anim_hide01")));

            // The ray through the lower middle of the view meets the ground's fire geometry.
            var ri = new RayIntersection();
            Assert.True(((Group)world.find(Id("firegeometryTransform"))).pick(-1, 0.5f, 0.9f, camera, ri));
            Assert.Same(world.find(Id("firegeometry")), ri.getIntersected());

            var attack = (Dictionary<uint, byte[]>)world.find(Id("mappoint_02Transform")).getUserObject();
            Assert.Equal("2", System.Text.Encoding.ASCII.GetString(attack[(uint)Id("type")]));
            Assert.Equal("0", System.Text.Encoding.ASCII.GetString(attack[(uint)Id("camera")]));
        }
    }
}
