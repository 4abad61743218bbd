/*
 * Pairs a struct value (such as an enum) with a path string.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;


namespace Assets._Scripts.All.Abstract
{
    public class SoundPathPair<T> where T : struct, IConvertible
    {
        public T Sound { get; set; }
        public string Path { get; set; }
    }
}
