/*
 * Animates a text with a growing run of " ." suffixes on a System.Timers.Timer and raises Updated
 * on each step so listeners can read Output. Start restarts the cycle at the bare text, Stop halts
 * the timer, and timer ticks raise Updated on a thread-pool thread. A null text is treated as
 * empty.
 */
using System;
using System.Timers;

namespace Seldanor.View.GUI.ViewModels
{
    public class TextDotAnimator
    {
        private readonly string text;
        private readonly int interval;
        private readonly int dots;
        private int count;

        private string output;

        private Timer timer;

        public event EventHandler Updated;

        public string Output => output;

        public bool Enabled => timer != null && timer.Enabled;

        public TextDotAnimator(string text, int interval, int dots)
        {
            this.text = text;
            this.interval = interval;
            this.dots = dots;

            if (text == null)
            {
                this.text = string.Empty;
            }
        }

        public void Start()
        {
            if ((timer != null) && (timer.Enabled))
            {
                return;
            }

            timer = new Timer(interval);
            timer.Elapsed += OnTimeElapsed;

            Reset();
            UpdateText();

            timer.Start();
        }

        private void Reset()
        {
            count = 0;
            output = text;
        }

        public void Stop()
        {
            if(timer == null) return;

            timer.Enabled = false;
            timer.Stop();
        }

        private void OnTimeElapsed(object sender, ElapsedEventArgs e)
        {
            UpdateText();
        }

        /// <summary>
        /// Notifies before appending. With dots 3, listeners see the text, then one, two and three
        /// dots, and then the bare text again after Reset.
        /// </summary>
        private void UpdateText()
        {
            NotifyUpdate();

            output += " .";
            if (count++ < dots) return;
            Reset();
        }

        private void NotifyUpdate()
        {
            if (Updated == null) return;
            Updated(this, null);
        }
    }
}
