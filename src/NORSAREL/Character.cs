using RogoDigital.Lipsync;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NORSAREL {
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(LipSync))]
    public class Character : MonoBehaviour
    {
        private static Character _instance;

        private LipSync lipSync;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private TMP_Text speechText;
        [SerializeField] public Image speechBubble;
        [SerializeField] private Image volumeImage;
        [SerializeField] private bool isAutoPlayingDialogue = true;

        [Range(0, 1)]
        [SerializeField] private float typingSpeedUpPercentage = 0.05f;
        [SerializeField]private Color defaultColor = Color.white;

        [SerializeField] private LinkedList<Dialogue> dialogueQueue = new LinkedList<Dialogue>();
        public Dialogue currentDialogue = null;
        private string messageBeingTyped = string.Empty;

        [SerializeField] private bool isTyping = false;

        // contains instance of print message
        // helps to stop coroutine properly because function is a coroutine
        private IEnumerator printMessageCoroutine = null;

        // contains instance of typing text 
        // helps to stop coroutine properly because function is a coroutine
        private IEnumerator typingCoroutine = null;

        public static Character Instance => _instance;

        public bool IsAutoPlayingDialogue => isAutoPlayingDialogue;

        public void ToggleAutoPlayDialogue(bool enable) => isAutoPlayingDialogue = enable;

        public void ResetSpeechBubbleColor()
        {
            speechBubble.color = defaultColor;
        }

        public bool HasMessagesQueued(int threshold = 0) => dialogueQueue.Count > threshold;

        public bool IsTyping => isTyping;

        public void AutoPlayDialogue()
        {
            ToggleAutoPlayDialogue(true);
            UI.Instance.ToggleTapToContinue(false);

            if (HasMessagesQueued())
            {
                ContinueTalking();
            }
            else
            {
                GameController.Instance.GoToNextState("AutoPlayDialogue");
            }
        }

        public void PauseAutoPlayDialogue() => ToggleAutoPlayDialogue(false);

        // Singleton
        void ConstructeSingleton()
        {
            // A second Character destroys its whole GameObject and keeps the first one as the
            // instance.
            if (_instance != null && _instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            _instance = this;
        }

        // Skips the current dialogue/message and go immediately to next state
        public void Skip()
        {
            // Function is invoked when the Next button is clicked
            Logger.Log(Logger.TYPE.MESSAGE, "Method has executed.");

            
            // there maybe cases, where we need to go to another next state unrelated to dialogues being skipped
            // (on the last line nothing is queued, and the pending state stands)
            if (dialogueQueue.Last != null && dialogueQueue.Last.Value.NextStage != GameController.States.Null)
            {
                GameController.Instance.SetNextState = dialogueQueue.Last.Value.NextStage;
            }

            // Typing is stopped before the queue is cleared so the bubble shows the full current
            // line.
            if (isTyping)
            {
                SkipTyping();
            }

            // The line being printed stops too, so it cannot move the state on a second time.
            if (printMessageCoroutine != null)
            {
                StopCoroutine(printMessageCoroutine);
            }

            // Clear the messages
            dialogueQueue.Clear();

            // Go to the next state
            GameController.Instance.GoToNextState("Skip");
        
        }

        public bool CanGoToNextStage()
        {
            return !isTyping && !HasMessagesQueued();
        }

        // Continue to show the next message in the queue
        public void ContinueTalking()
        {
            // Only one line is printed at a time; calls made while typing are ignored, and the
            // queued lines are picked up later by PrintMessage. A line still playing its voice or
            // its closing pause is stopped before the next one starts.
            if (IsTyping)
            {   
                return;
            }

            if (printMessageCoroutine != null)
            {
                StopCoroutine(printMessageCoroutine);
            }

            // Starts talking
            printMessageCoroutine = PrintMessage();
            StartCoroutine(printMessageCoroutine);
        }

        // Skip the text typing
        public void SkipTyping(string message = "")
        {
            // Stop the typing coroutine
            if (typingCoroutine != null)
            {
                StopCoroutine(typingCoroutine);
            }

            isTyping = false;

            // Shows the whole current line at once; the message argument is not used.
            speechText.text = currentDialogue.message;
        }

        public void EnqueueMessage(List<Dialogue> dialogues)
        {
            EnqueueMessage(dialogues.ToArray());
        }

        public void EnqueueMessage(Dialogue[] dialogues)
        {
            for (int i = 0; i < dialogues.Length; i++)
            {
                EnqueueMessage(dialogues[i]);
            }
        }

        public void EnqueueMessage(Dialogue dialogue)
        {
            dialogueQueue.AddLast(dialogue);

            // if not typing, then continue prnting a message
            if (!isTyping)
            {
                ContinueTalking();
            }
        }
       

        /// <summary>
        /// Takes one dialogue off the front of the queue and runs text, audio and lip sync
        /// together, then decides whether to prompt, show answers or move on.
        /// </summary>
        private IEnumerator PrintMessage()
        {
            currentDialogue = dialogueQueue.First.Value; // take the first value in front of the queue

            dialogueQueue.RemoveFirst();

            // Each printed line overwrites the next state, so the last line played decides where
            // the game goes.
            GameController.Instance.SetNextState = currentDialogue.NextStage;

            UI.Instance.ToggleTapToContinue(false);

            // if typing text coroutine is not empty and stop the coroutine
            if (typingCoroutine != null)
            {
                isTyping = false;
                StopCoroutine(typingCoroutine);
            }

            // Take the text from dialog in front of queue
            typingCoroutine = TypingTextCoroutine(currentDialogue.id, currentDialogue.message, currentDialogue.audioClip.length);
            StartCoroutine(typingCoroutine);

            ToggleVolumeButton(true);

            audioSource.clip = currentDialogue.audioClip;
            lipSync.Play(currentDialogue.lipSyncData);

            audioSource.Play();

            // While typing, do not continue to talks
            while (isTyping || audioSource.isPlaying)
            {
                yield return 0;
            }

            if (GameController.Instance.canShowInputPrompt && 
                !UI.Instance.isWaitingForUserInput &&
                !isAutoPlayingDialogue)
            {
                UI.Instance.ToggleTapToContinue(true);
            }
            else
            {
                UI.Instance.ToggleTapToContinue(false);
            }

            // A short pause before acting on the state, so the last words stay readable.
            yield return new WaitForSeconds(0.3f);

            // A question always moves on to its answers, even when auto-play is off.
            if (GameController.Instance.CurrentState == GameController.States.AskQuestion)
            {
                GameController.Instance.RunState(GameController.States.DisplayingAnswers);
            }
            else if (IsAutoPlayingDialogue && GameController.Instance.CurrentState != GameController.States.DisplayingAnswers)
            {
                if (HasMessagesQueued())
                {
                    ContinueTalking();
                }
                else
                {
                    // Extra time to read before a question is asked.
                    if (GameController.Instance.NextState == GameController.States.AskQuestion)
                    {
                        yield return new WaitForSeconds(1.7f);
                    }

                    ToggleVolumeButton(false);
                    GameController.Instance.GoToNextState("PrintMessage");
                }
            }
        }

        public void ToggleSpeechBubble(bool enable)
        {
            speechBubble.gameObject.SetActive(enable);
        }

        public void ToggleVolumeButton(bool enable)
        {
            volumeImage.gameObject.SetActive(enable);
        }

        // Animated typing function
        IEnumerator TypingTextCoroutine(string id, string message, float audioLength)
        {
            // Shows the speech bubble if wasn't shown
            isTyping = true;

            if(!speechBubble.gameObject.activeSelf)
            {
                ToggleSpeechBubble(true);
            }

            int numberOfCharactersPrinted = 0;
            bool hiddenCharacter = false;
            int bracketCounter = 0;

            // t = n/v, find the t
            var pauseLength = audioLength / message.Length;

            // For animated typing
            while(numberOfCharactersPrinted < message.Length)
            {
                // get the current character
                char character = message[numberOfCharactersPrinted];
                float startTime = Time.time;

                // used to hide rich typing effect
                if (character == '<')
                {
                    hiddenCharacter = true;
                }
                else if (character == '>')
                {
                    bracketCounter++;
                    // Hiding ends only at every second '>', and one more character is skipped at
                    // that point.
                    if (bracketCounter > 1)
                    {
                        bracketCounter = 0;
                        hiddenCharacter = false;
                        numberOfCharactersPrinted++;
                    }
                }

                if (!hiddenCharacter)
                {
                    speechText.text = message.Substring(0, numberOfCharactersPrinted);
                }
             
                numberOfCharactersPrinted++;

                // subtract the time already spent on this character
                float result = Time.time - startTime;
                float pauseLengthRemaining = pauseLength - result;

                //  adjust the length for realism
                pauseLengthRemaining *= (1 - typingSpeedUpPercentage);

                yield return new WaitForSeconds(pauseLengthRemaining);
            }

            // Makes sure the full message is shown whatever the hiding above left out.
            speechText.text = message;

            yield return new WaitForSeconds(0.3f);

            // isTyping stays true through the 0.3 s pause, so PrintMessage waits for it too.
            isTyping = false;
        }

        public void StylizeFeedback(Feedback.Type type)
        {
            switch (type)
            {
                case Feedback.Type.Positive:
                    speechBubble.color = Color.green;
                    break;
                case Feedback.Type.Neutral:
                    speechBubble.color = Color.cyan;
                    break;
                case Feedback.Type.Concerned:
                    speechBubble.color = Color.yellow;
                    break;
                case Feedback.Type.Negative:
                    speechBubble.color = Color.red;
                    break;
                // Any other feedback type goes back to the default color.
                default:
                    ResetSpeechBubbleColor();
                    break;
            }
        }

        void Awake()
        {
            ConstructeSingleton();

            lipSync = GetComponent<LipSync>();

            ResetSpeechBubbleColor();
        }

    }
}
