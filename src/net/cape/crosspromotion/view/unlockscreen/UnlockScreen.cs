/*
 * An arithmetic gate: RequestUnlock draws a random sum, difference or product whose answer is a
 * digit from 0 to 9. The player steps a displayed digit by tapping the answer button. Once tapping
 * stops long enough, a correct digit raises OnAccessGranted and hides the panel, while a wrong one
 * closes the panel and raises OnClose after the close tween. Show and Hide fade and scale the
 * panel, and ShowHint pulses the digit to prompt a tap.
 */
using UnityEngine;
using System.Collections;
using System;


namespace net.cape.crosspromotion.view.unlockscreen
{
    public class UnlockScreen : MonoBehaviour
    {
        private UIWidget _me;

        // layout
        [SerializeField]
        private UILabel _questionText;
        [SerializeField]
        private UILabel _answerText;
        [SerializeField]
        private UIEventTrigger _answerButton;
        [SerializeField]
        private UIEventTrigger _closeButton;

        // question
        private int answer;
        /// <summary>
        /// Digit shown on the answer button, cycling 0 to 9; Show resets it to 0.
        /// </summary>
        private int currentAnswer;
        /// <summary>
        /// Start of the four-second idle window that Update waits through before judging the
        /// answer.
        /// </summary>
        private float _acceptingStartTime;
        private bool answerClicked;
        private bool quizActive;
        private Vector3 _origScale;

        private IEnumerator _showHint;

        void Awake()
        {
            _me = GetComponent<UIWidget>();
            _me.alpha = 0f;
            // Starts invisible and collapsed; the original scale is kept for Show and the close
            // tween.
            _origScale = gameObject.transform.localScale;
            gameObject.transform.localScale = Vector3.zero;
        }

        void Start()
        {
            EventDelegate.Add(_answerButton.onClick, OnAnswerClicked);
            EventDelegate.Add(_closeButton.onClick, OnClosePressed);
        }

        /// <summary>
        /// Called when this scene requests an unlock.
        /// </summary>
        public void RequestUnlock()
        {

            // The displayed digit carries over, and the loop below redraws until the answer
            // differs from it, so the starting digit is never already correct.
            _answerText.text = currentAnswer + string.Empty;
            answerClicked = false;
            int operation = 0;
            int first = 0;
            int second = 0;
            string sign = string.Empty;
            string question = string.Empty;

            // avoid same question draw
            while (true)
            {
                operation = UnityEngine.Random.Range(0, 3);
                int max = 0;
                switch (operation)
                {
                    case 0:
                        sign = " + ";
                        first = UnityEngine.Random.Range(0, 10);
                        // The int upper bound of Range is exclusive, so first 6 gives second 0 to
                        // 3 and the sum stays at most 9.
                        second = UnityEngine.Random.Range(0, (10 - first));
                        answer = first + second;
                        break;
                    case 1:
                        sign = " - ";
                        first = UnityEngine.Random.Range(0, 10);
                        // second never exceeds first, so the difference is 0 to 9.
                        second = UnityEngine.Random.Range(0, first + 1);
                        answer = first - second;
                        break;
                    case 2:
                        sign = " x ";
                        first = UnityEngine.Random.Range(0, 5);
                        // The caps keep the product at most 9: first 0 allows only 0, 1 up to 9, 2
                        // up to 4, 3 up to 3 and 4 up to 2.
                        if (first >= 1) max = 9;
                        if (first >= 2) max = 4;
                        if (first >= 3) max = 3;
                        if (first >= 4) max = 2;
                        second = UnityEngine.Random.Range(0, max + 1);
                        answer = first * second;
                        break;
                }

                if (currentAnswer != answer) break;
            }
            question = first + sign + second + " ?";

            _questionText.text = question;
            // The extra three seconds plus the four-second window in Update give seven seconds
            // before judging if the player never taps.
            _acceptingStartTime = Time.time + 3f;
            quizActive = true;

            // start hint
            _showHint = ShowHint();
            StartCoroutine(_showHint);
        }

        public event EventHandler<EventArgs> OnAccessGranted;

        void OnAnswerClicked()
        {
            // Each tap stops the hint pulse, resets the digit's scale and restarts the four-second
            // window.
            StopCoroutine(_showHint);
            _answerText.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

            _acceptingStartTime = Time.time;

            // 9 wraps back to 0.
            currentAnswer = currentAnswer + 1;

            if (currentAnswer == 10)
            {
                currentAnswer = 0;
            }

            _answerText.text = currentAnswer + string.Empty;
            answerClicked = true;

            CrossPromotionSoundPlayer.Instance().PlayClickOn();
        }

        void HintUser()
        {
        }

        void Update()
        {
            // Judged once per request: quizActive is then cleared, so later frames do nothing
            // until RequestUnlock runs again.
            if (quizActive && Time.time - _acceptingStartTime > 4f)
            {
                if (currentAnswer == answer)
                {
                    // Hide runs only when a handler is attached.
                    if(OnAccessGranted != null) {
                        OnAccessGranted(this, null);
                        Hide();
                    }
                }
                else
                {
                    Close();
                }
                quizActive = false;
            }
        }

        public void Show()
        {
            currentAnswer = 0;
            EnableButtons(true);
            TweenAlpha ta = TweenAlpha.Begin(gameObject, 0.2f, 1f);
            ta.from = _me.alpha;
            TweenScale ts = TweenScale.Begin(gameObject, 0.2f, _origScale);
            ts.method = UITweener.Method.EaseOut;
        }

        public void Hide()
        {
            EnableButtons(false);
            TweenAlpha ta = TweenAlpha.Begin(gameObject, 0.2f, 0f);
            ta.from = _me.alpha;
            TweenScale ts = TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
            ts.method = UITweener.Method.EaseIn;
        }

        public void OnClosePressed() {
            CrossPromotionSoundPlayer.Instance().PlayClickOff();

            StopCoroutine(_showHint);
            _answerText.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            Close();
        }

        public event EventHandler<EventArgs> OnClose;

        public void Close()
        {
            quizActive = false;
            EnableButtons(false);
            StartCoroutine(DoFancyClose());
        }

        /// <summary>
        /// Restores full scale before tweening to zero, then waits 0.3 s, a little longer than the
        /// 0.2 s tweens, before raising OnClose.
        /// </summary>
        IEnumerator DoFancyClose()
        {
            gameObject.transform.localScale = _origScale;
            TweenAlpha ta = TweenAlpha.Begin(gameObject, 0.2f, 0f);
            ta.from = _me.alpha;
            TweenScale ts = TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
            ts.method = UITweener.Method.EaseIn;
            yield return new WaitForSeconds(0.3f);
            CloseComplete();
        }

        private void EnableButtons(bool enabled)
        {
            // With the colliders off, the buttons get no clicks while the panel fades.
            _closeButton.collider.enabled = enabled;
            _answerButton.collider.enabled = enabled;
        }

        private void CloseComplete()
        {
            if(OnClose != null)
            {
                OnClose(this, null);
            }
        }

        /// <summary>
        /// After 2.5 s without a tap, pulses the digit to 1.2, 1.1 and 1.05 scale, returning to 1
        /// between steps, at 0.2 s per step.
        /// </summary>
        IEnumerator ShowHint()
        {
            float animationTime = 0.2f;
            yield return new WaitForSeconds(2.5f);
            TweenScale tween = TweenScale.Begin(_answerText.gameObject, animationTime, new Vector3(1.2f, 1.2f, 1f));
            tween.method = UITweener.Method.EaseInOut;
            yield return new WaitForSeconds(animationTime);
            tween = TweenScale.Begin(_answerText.gameObject, animationTime, new Vector3(1.0f, 1.0f, 1f));
            tween.method = UITweener.Method.EaseIn;
            yield return new WaitForSeconds(animationTime);
            tween = TweenScale.Begin(_answerText.gameObject, animationTime, new Vector3(1.1f, 1.1f, 1f));
            tween.method = UITweener.Method.EaseOut;
            yield return new WaitForSeconds(animationTime);
            tween = TweenScale.Begin(_answerText.gameObject, animationTime, new Vector3(1.0f, 1.0f, 1f));
            tween.method = UITweener.Method.EaseIn;
            yield return new WaitForSeconds(animationTime);
            tween = TweenScale.Begin(_answerText.gameObject, animationTime, new Vector3(1.05f, 1.05f, 1f));
            tween.method = UITweener.Method.EaseOut;
            yield return new WaitForSeconds(animationTime);
            tween = TweenScale.Begin(_answerText.gameObject, animationTime, new Vector3(1.0f, 1.0f, 1f));
            tween.method = UITweener.Method.EaseIn;
        }
    }
}
