// The effects a player sees play on the battlefield (a spell's blast or aura, a skill's visual): `effects` lists
// the pooled effects now playing, with where they are; EffectPool keeps the idle ones far above the field.
using System;
using System.Globalization;
using System.Linq;
using Assets._Scripts.Game.GamePlayer.Effects;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    internal static class EffectsCommand
    {
        internal static void Add() =>
            Program.Commands["effects"] = ("effects   (the effects playing on the battlefield and where)", List);

        static void List(string[] args)
        {
            var playing = Object.FindObjectsOfType<Effect>()
                .Where(e => e.transform.position.y < 50f && e.GetComponentsInChildren<ParticleSystem>().Any(p => p.IsAlive())).ToArray();
            foreach (var e in playing)
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-28} at {1,6:0.0} {2,6:0.0}", e.name.Replace("(Clone)", ""), e.transform.position.x, e.transform.position.z));
            Console.WriteLine(playing.Length + " effects playing");
        }
    }
}
