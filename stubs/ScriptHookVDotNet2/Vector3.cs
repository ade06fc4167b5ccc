// Stand-in for ScriptHookVDotNet's GTA.Math.Vector3: only what Main.cs uses.
namespace GTA.Math
{
    /// <summary>
    /// Unlike ScriptHookVDotNet's Vector3, this one has no operators.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float DistanceTo(Vector3 position)
        {
            float x = position.X - X;
            float y = position.Y - Y;
            float z = position.Z - Z;
            return (float)System.Math.Sqrt(x * x + y * y + z * z);
        }
    }
}
