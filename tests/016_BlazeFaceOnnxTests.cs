/*
 * Runs the BlazeFace detector on a photo found on disk and on a blank image, checking how many
 * faces it finds, where the face box lies and that the landmarks sit inside it.
 */
using System;
using System.IO;
using System.Linq;
using BlazeFaceOnnx;
using OpenCvSharp;
using Xunit;

namespace Tests
{
    public class P016BlazeFaceOnnxTests
    {
        /// <summary>The test photo is kept outside the project, in shared/models beside the checkout.</summary>
        internal static MemoryStream Photo()
        {
            // Walks from the test binary folder up through each parent until the photo is found,
            // and throws once it passes the root.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string photo = Path.Combine(dir.FullName, "shared", "models", "person.jpg");
                if (File.Exists(photo))
                    return new MemoryStream(File.ReadAllBytes(photo));
            }
            throw new FileNotFoundException("shared/models/person.jpg");
        }

        /// <summary>
        /// One detector shared by every test in the class.
        /// </summary>
        private static readonly BlazeFaceDetector Detector = new BlazeFaceDetector();

        [Fact]
        public void FindsTheFaceWithItsSixLandmarks()
        {
            var faces = Detector.FindFaces(Photo());

            var face = Assert.Single(faces);
            Assert.InRange(face.FaceBox.X, 400, 500);
            Assert.InRange(face.FaceBox.Y, 250, 330);
            var marks = face.GetAllMarks();
            Assert.Equal(6, marks.Count);
            Assert.All(marks, mark => Assert.True(face.FaceBox.Contains(mark.Point())));
        }

        [Fact]
        public void BlankPictureAndHighThresholdGiveNoFace()
        {
            // A uniform grey 640×480 image, encoded as PNG, has no face; with threshold 0.95 the
            // real photo's face is dropped too.
            using var blank = new Mat(480, 640, MatType.CV_8UC3, Scalar.Gray);

            Assert.Empty(Detector.FindFaces(new MemoryStream(blank.ImEncode(".png"))));
            Assert.Empty(Detector.FindFaces(Photo(), 0.95f));
        }
    }
}
