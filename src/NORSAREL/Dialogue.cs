/*
 * Holds one spoken line: its text, voice clip, lip-sync data and the game state that follows it.
 */
using RogoDigital.Lipsync;
using System;
using UnityEngine;

namespace NORSAREL
{
    [Serializable]
    public class Dialogue
    {
        /// <summary>
        /// Becomes the pending next state when the line starts printing; Skip takes the last queued
        /// line's value unless it is States.Null.
        /// </summary>
        [SerializeField] private GameController.States nextStage;

        // Auto proceeds to the next message/dialogue 
        public bool isAutoProceed;

        // Unique ID
        public string id = string.Empty;

        // Message to be printed
        public string message = string.Empty;

        /// <summary>
        /// The clip's length paces the typing, so it must be set before the line is printed.
        /// </summary>
        public AudioClip audioClip;
        public LipSyncData lipSyncData;

        public Dialogue(string message, GameController.States nextStage, bool isAutoProceed = false)
        {
            this.message = message;
            this.isAutoProceed = isAutoProceed;
            this.nextStage = nextStage;
        }

        public GameController.States NextStage => nextStage;
    }
}
