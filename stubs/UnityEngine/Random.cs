// Stand-in for the Unity engine's UnityEngine.Random: value in [0, 1], Range (the int form excludes max);
// InitState seeds it (Engine.Reset does, so that a test plays the same way each run).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);

        public static float value => (float)random.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }
}
