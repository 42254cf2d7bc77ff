using System;

namespace FaceInView;

/// <summary>The camera could not be opened.</summary>
public class CameraOpenException : Exception
{
    public CameraOpenException() : base("The camera could not be opened.")
    {
    }
}
