/*
 * Tests the model code with files in the temp folder, named with a new Guid so separate runs do
 * not collide. One test follows IsoModelManager's cache through find, get, reload and remove.
 * Another checks ModelAnimation.Flip. A third checks that an AnimatedModel comes back unchanged
 * after SaveModel and LoadModel.
 */
using System;
using System.IO;
using Cricket.Main.GameObject;
using Resources.Models;
using Xunit;

namespace Cricket.Tests
{
    // Utility.Cache.Cache through the model manager, the one cache-backed manager that needs no OpenGL.
    public class ModelCacheTests
    {
        [Fact]
        public void ModelManagerLoadsEachModelOnceUntilReloadedOrRemoved()
        {
            // One triangle in the exporter layout IsoModel reads: "v  x y z" lines, '#' ends a block, relative faces.
            string key = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid() + ".obj");
            File.WriteAllText(key, "g\nv  0 0 0\nv  1 0 0\nv  0 1 0\n# 3 vertices\nvt 0 0 0\nvt 1 0 0\nvt 0 1 0\n# 3 texture vertices\ng tri\nf -3/-3 -2/-2 -1/-1\n# 1 faces\n");
            try
            {
                IsoModelManager models = IsoModelManager.Instance;
                Assert.False(models.FindIsoModel(key));
                IsoModel first = models.GetIsoModel(key);
                Assert.Equal(3, first.Vertex.Count);
                Assert.True(models.FindIsoModel(key));
                // A second get returns the cached instance rather than parsing the file again.
                Assert.Same(first, models.GetIsoModel(key));

                models.ReloadIsoModel(key);
                IsoModel reloaded = models.GetIsoModel(key);
                // After a reload, get returns a new instance parsed again from the same file.
                Assert.NotSame(first, reloaded);
                Assert.Equal(3, reloaded.Vertex.Count);

                models.RemoveIsoModel(key);
                Assert.False(models.FindIsoModel(key));
            }
            finally { File.Delete(key); }
        }

        [Fact]
        public void FlippingAnAnimationMirrorsEachFrameAboutItsCentre()
        {
            // Two points with centre X 2: mirrored in place they swap, and the centre stays at 2.
            ModelAnimation anim = new ModelAnimation();
            anim.Frames.Add(new ModelFrame { vertexList = new float[,] { { 1, 0, 0 }, { 3, 0, 0 } } });
            // The centre is (1 + 3) / 2 = 2, and mirroring maps x to 2 × 2 − x. The point at 1
            // therefore goes to 3 and the point at 3 goes to 1.
            anim.Flip(1);
            Assert.Equal(3f, anim.Frames[0].vertexList[0, 0]);
            Assert.Equal(1f, anim.Frames[0].vertexList[1, 0]);
        }

        [Fact]
        public void ASavedModelLoadsBackWithItsAxesInPlace()
        {
            string file = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid() + ".bin");
            // The texture coordinate and triangle arrays are empty, so the round trip tests only
            // the single vertex of the one frame.
            AnimatedModel saved = new AnimatedModel { textureName = "none", textureCoordinateList = new float[0, 2], triangleList = new ushort[0, 3] };
            ModelAnimation anim = new ModelAnimation();
            anim.Frames.Add(new ModelFrame { vertexList = new float[,] { { 1, 2, 3 } } });
            saved.Animations.Add("base", anim);
            try
            {
                saved.SaveModel(file);
                AnimatedModel loaded = new AnimatedModel();
                // Loaded with a Vector3D of ones, under which the vertex must come back exactly as
                // it was saved.
                loaded.LoadModel(file, new Cricket.Utility.Maths.Vector3D(1, 1, 1));
                Assert.Equal(new float[,] { { 1, 2, 3 } }, loaded.Animations["base"].Frames[0].vertexList);
            }
            finally { File.Delete(file); }
        }
    }
}
