/*
 * Turns horizontal touch drags into the hero's X position and sends the start signal on the first
 * tap. Input is ignored until SignalTrackLoaded. After that, each frame reads only the first
 * touch, stores the hero's X and finger position when a touch begins, and moves the hero by the
 * finger's offset. Game over hides the hint line. A second-chance continue re-arms the first tap,
 * so the next touch sends SignalStartGame again.
 */
using UnityEngine;
using Common;
using DG.Tweening;
using Homebrew;
using UnityEngine.UI;

namespace TilesHop
{
    public class InputController : ReceiverMonoBehavior, IReceive<SignalTrackLoaded>, IReceive<SignalGame>, IReceive<SignalSecondChance>
    {
        public Image InputLine;
        public float Sensitivity;
        public float fadeValue;

        private Transform hero;
        private int cameraHalfWidth;
        private float densityScale;
        private bool isFirstTap;
        private bool isLoaded;
        private float heroStartX;
        Vector2 startPosition;

        private bool isTouched;

        #region LifeCycle

        private void Awake()
        {
            hero = GameObject.FindWithTag("Hero").transform;
            cameraHalfWidth = Camera.main.pixelWidth / 2;
            // World units per screen pixel. Example: a 1080-pixel screen gives a half width of
            // 540, and MaxXAmplitude 3 gives about 0.0056, so a half-screen drag moves 3 ×
            // Sensitivity units.
            densityScale = InstanceBox.Get<GameSettings>().MaxXAmplitude / cameraHalfWidth;
        }

        private void Update()
        {
            if(!isLoaded)
                return;

            bool isClick = false;
            Vector2 input = Vector2.zero;
            // Only touches count; mouse input is not read.
            if(Input.touches.Length > 0){
              input = Input.touches[0].position;
              isClick = true;
            }

            
            if (isClick)
            {
                // isTouched holds last frame's state, so this runs only on the frame a touch
                // begins.
                if (!isTouched)
                {
                    heroStartX = hero.transform.position.x;
                    startPosition = input;
                }
                CheckStartGame();
                ChangeX(input);
            }

            isTouched = isClick;
            
        }
        #endregion

        private void CheckStartGame()
        {
            if (isFirstTap)
                return;

            isFirstTap = true;
            InputLine.transform.parent.gameObject.SetActive(false);
            ProcessingSignals.Default.Send(new SignalStartGame());
        }

        private void ChangeX(Vector2 position)
        {
            // The offset is measured from where the touch began, not from the last frame, so the
            // hero follows the finger without drift.
            float deltaX = (position.x - startPosition.x) * densityScale * Sensitivity;

            hero.position = hero.position.ChangeX(heroStartX + deltaX);
        }

        /// <summary>
        /// Fades the line to fadeValue and shakes it 10 units left, then right, then back, over 1.5
        /// s in total.
        /// </summary>
        private void ShakeInputLine()
        {
            InputLine.DOFade(fadeValue, 0.5f);
            var startX = InputLine.transform.position.x;
            var duration = 0.75f;

            DOTween.Sequence()
                .Append(InputLine.transform.DOMoveX(startX - 10, duration / 2).SetEase(Ease.Linear))
                .Append(InputLine.transform.DOMoveX(startX + 10, duration).SetEase(Ease.Linear))
                .Append(InputLine.transform.DOMoveX(startX, duration / 2).SetEase(Ease.Linear))
                .Play();
        }

        #region Signal Handlers

        public void HandleSignal(SignalTrackLoaded arg)
        {
            isLoaded = true;
            this.StartTimer(0.6f, ShakeInputLine);
        }


        public void HandleSignal(SignalGame arg)
        {
            if (arg.State == GameState.GAMEOVER)
            {
                InputLine.gameObject.SetActive(false);
            }
        }

        public void HandleSignal(SignalSecondChance signal)
        {
            if (signal.Code == SignalSecondChance.CODE_CONTINUE) // BEFORE CONTINUE
            {
                // Lets the next tap send SignalStartGame again, so GameController clears its death
                // state and restarts the music.
                isFirstTap = false;
                return;
            }
        }

        #endregion
    }
}
