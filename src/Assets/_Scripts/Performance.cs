/*
 * Measures rough device speed. It times 10,001 Tester constructions plus substring checks and
 * returns the reciprocal of the elapsed real seconds, so a faster device gives a larger number:
 * 0.25 s gives 4.
 */
using System;
using UnityEngine;

namespace Assets._Scripts
{
    class Performance
    {
        public float GetPerformance()
        {
            var start = Time.realtimeSinceStartup;
            // Only the first Tester is disposed by using; replacements assigned to kept are not.
            Tester kept = null;
            using (kept = new Tester())
            {
                for (int a = 0; a < 10000; a++)
                {
                    var candidate = new Tester();
                    // kept is replaced whenever its name does not contain the candidate's name.
                    if (!kept.name.Contains(candidate.name))
                    {
                        kept = candidate;
                    }
                }
            }
            return 1 / (Time.realtimeSinceStartup - start);
        }
        private class Tester : IDisposable
        {
            public Vector3 StartPos;
            public Vector3 EndPos;
            public string name;
            public Tester()
            {
                StartPos = new Vector3(UnityEngine.Random.Range(-1000, 1000), UnityEngine.Random.Range(-1000, 1000), UnityEngine.Random.Range(-1000, 1000));
                EndPos = new Vector3(UnityEngine.Random.Range(-1000, 1000), UnityEngine.Random.Range(-1000, 1000), UnityEngine.Random.Range(-1000, 1000));
                var distance = Vector3.Distance(StartPos, EndPos);
                // The bound is drawn again on every pass. Because it is at least 1, the name gets
                // at least one character, and it gets at most four, each with a code from 32 to
                // 99.
                for (int a = 0; a < UnityEngine.Random.Range(1, 5); a++)
                {
                    name += (char)(UnityEngine.Random.Range(32, 100));
                }
                name += distance;
            }
            public void Dispose()
            {
                name = null;
            }
        }
    }
}
