/*
 * Runs face detection on one image file. Faces loads the whole file into a MemoryStream and passes
 * it to BlazeFaceDetector, with a confidence if one is given. It prints the face count, then each
 * face's box and its landmark points in pixels and in percent.
 */
using System;
using System.IO;
using BlazeFaceOnnx;
using FaceInView.Interfaces;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- faces &lt;photo.jpg&gt; [confidence]: the faces that FaceInView's detector finds, with their boxes and landmarks.</summary>
        private static int Faces(string[] input)
        {
            var detector = new BlazeFaceDetector();
            using var photo = new MemoryStream(File.ReadAllBytes(input[0]));
            // The confidence is parsed with InvariantCulture, so "0.75" reads the same under
            // comma-decimal locales. Without a second argument the detector's own default applies.
            var faces = input.Length > 1 ? detector.FindFaces(photo, float.Parse(input[1], System.Globalization.CultureInfo.InvariantCulture)) : detector.FindFaces(photo);
            Console.WriteLine($"{faces.Count} face(s)");
            foreach (FaceWithFeatures face in faces)
            {
                Console.WriteLine($"box {face.FaceBox}");
                foreach (var mark in face.GetAllMarks())
                    Console.WriteLine($"  {mark.Point()} ({mark.PointPercent().X}%, {mark.PointPercent().Y}%)");
            }
            return 0;
        }
    }
}
