using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using RALRALIO.Utils;

namespace RALRALIO.Controllers.PowerScheme.Controllers
{
    public partial class SleepPopup : Form
    {
        #region member variables

        private System.Timers.Timer sleepTimer;
        /// <summary>
        /// Once set, the countdown stops advancing and both buttons do nothing, so the first
        /// decision made stands.
        /// </summary>
        private bool done = false;     // user has selected something, don't change that

        private TimeSpan elapsedTime = TimeSpan.Zero;
        private TimeSpan initialTimeToSleep = TimeSpan.FromMinutes(5);
        private TimeSpan tickSeconds = TimeSpan.FromSeconds(1);

        private object locker = new object();
        
        // postponement
        public TimeSpan selectedPostponement;
        private Dictionary<int, TimeSpan> postponements;

        #endregion

        #region constructor(s)

        public SleepPopup(string headline)
        {
            InitializeComponent();
            InitPostponements();
            Text = headline;

            SetTimeLabel(initialTimeToSleep - elapsedTime);

            SetTimer();
        }

        #endregion

        /// <summary>
        /// Runs on a timer thread; the lock keeps it from interleaving with the button and closing
        /// handlers.
        /// </summary>
        void sleepTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (locker)
            {
                if (!done)
                    elapsedTime += tickSeconds;

                var timeLeft = initialTimeToSleep - elapsedTime;

                // With a 5 minute start and 1 second ticks, the label reaches 0:01 after 299 ticks
                // and the dialog closes with OK on tick 300.
                if (timeLeft < tickSeconds)
                {
                    done = true;
                    this.MyVoidInvoke(() => { DialogResult = DialogResult.OK; });
                }
                else if (!done)
                {
                    this.MyVoidInvoke(() =>
                        {
                            SetTimeLabel(timeLeft);
                        });
                    // A new one-shot timer is started only after this tick is handled, so ticks
                    // never overlap, and only until a decision is made, so a tick that was already
                    // waiting when the buttons stopped the timer, or the window closed, ends the chain.
                    SetTimer();
                }
            }
        }

        void SetTimeLabel(TimeSpan timeLeft)
        {
            // Only the minutes and seconds parts are shown, which is enough below one hour, e.g.
            // 4:05.
            timeLabel.Text = timeLeft.Minutes + ":" + timeLeft.Seconds.ToString().PadLeft(2, '0');
        }

        void SetTimer()
        {
            sleepTimer = new System.Timers.Timer();
            sleepTimer.Interval = tickSeconds.TotalMilliseconds;
            sleepTimer.Elapsed += new ElapsedEventHandler(sleepTimer_Elapsed);
            sleepTimer.AutoReset = false;
            sleepTimer.Start();
        }
        
        /// <summary>
        /// Each dictionary key must equal the index of its combo box item, so the two lists are
        /// filled in step.
        /// </summary>
        void InitPostponements()
        {
            postponements = new Dictionary<int, TimeSpan>();
            postponeBox.Items.Add("15 Minutes");
            postponements.Add(0, TimeSpan.FromMinutes(15));
            postponeBox.Items.Add("1 Hour");
            postponements.Add(1, TimeSpan.FromHours(1));
            postponeBox.Items.Add("4 Hours");
            postponements.Add(2, TimeSpan.FromHours(4));
            // Raises SelectedIndexChanged, which sets the 15 minute default, so the dictionary
            // must already be filled here.
            postponeBox.SelectedIndex = 0;
        }

        private void postponeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectedPostponement = postponements[postponeBox.SelectedIndex];
        }

        private void postponeButton_Click(object sender, EventArgs e)
        {
            lock (locker)
            {
                if (!done)
                {
                    sleepTimer.Stop();
                    done = true;
                    // Cancel marks a postponement, as opposed to OK for shutdown.
                    DialogResult = DialogResult.Cancel;
                }
            }
        }

        private void shutdownButton_Click(object sender, EventArgs e)
        {
            lock (locker)
            {
                if (!done)
                {
                    sleepTimer.Stop();
                    done = true;
                    DialogResult = DialogResult.OK;
                }
            }
        }

        private void SleepPopup_FormClosing(object sender, FormClosingEventArgs e)
        {
            lock (locker)
            {
                // Closing via the window before a decision counts as a postponement. Other close
                // reasons, and a decision already made (Mono reports its close as UserClosing too),
                // keep whatever result is already set.
                if (e.CloseReason == CloseReason.UserClosing && !done)
                    DialogResult = DialogResult.Cancel;
                done = true;
            }
        }
    }
}
