using UnityEngine;

namespace NORSAREL
{
    /// <summary>
    /// Writes the game's messages to Unity's log, and to the on-screen console for ConsoleMessage.
    /// </summary>
    public static class Logger
    {
        public enum TYPE
        {
            MESSAGE,
            WARNING,
            ERROR
        }

        public static void Log(TYPE type, string message)
        {
            switch (type)
            {
                case TYPE.WARNING:
                    Debug.LogWarning(message);
                    break;
                case TYPE.ERROR:
                    Debug.LogError(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }
        }

        public static void ConsoleMessage(string message)
        {
            UI.Instance.consoleText.text = message;
            Log(TYPE.MESSAGE, message);
        }
    }
}
