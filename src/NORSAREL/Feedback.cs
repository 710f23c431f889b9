/*
 * Holds an ordered list of dialogue lines and a rating; Parser sets Null (-1) when a type
 * attribute isn't recognized.
 */
using System.Collections.Generic;
using UnityEngine;
using RogoDigital.Lipsync;

namespace NORSAREL
{
    [System.Serializable]
    public class Feedback
    {
        public List<Dialogue> dialogues = new List<Dialogue>();
        public Type type = Type.Neutral;

        public enum Type
        {
            Null = -1, Positive, Neutral, Concerned, Negative
        }
    }
}
