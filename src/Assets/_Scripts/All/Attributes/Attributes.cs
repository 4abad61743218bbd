/*
 * Declares two attributes that can be placed only on classes, each carrying boolean flags for
 * other code to read through reflection.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.All.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PauseAttribute : Attribute
    {
        public bool NonePause { get; set; }
        public bool ColliderEnable { get; set; }
        public bool IPauseble { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    class SelectableAttribute : Attribute
    {
        public bool DoubleCkicked { get; set; }
    }
}
