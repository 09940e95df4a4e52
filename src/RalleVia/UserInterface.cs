using System.Collections.Generic;
using HQ.ActionSys;

namespace HQ.RalleVia {
    /*
     * The purpose of the UserInterface class is to provide a place to abstract 
     * away user interface concerns.  With this class, there is no need to make
     * assumptions about the UI technology (be it Windows Forms, WPF, Web) nor
     * the UI design (window, page, form, etc).
     * 
     * It is intended that this interface be portable, and a suitable wrapper 
     * should be created for your specific technology / needs.  The minimal 
     * interface is fairly simple and should be trival to create.
     * 
     * The provided methods are sufficient for most basic apps that do not 
     * specifically require a complex UI.
     */

    /// <summary>
    /// Provides basic interface for reporting status to a user interface or similar
    /// </summary>
    public abstract class UserInterface : IUserInterface
    {
        protected Queue<string> mMessages = new Queue<string>();
        protected string mCurMessage;
        protected bool mIsIndefinte;

        public abstract IUserInterface GetThreadUI(string inName);
        public abstract void Close();

        protected abstract void UpdateMessage(string inMessage);

        protected abstract void ShowProgress(bool inIndefinte);
        protected abstract void SetProgress(double inPercentComplete);
        protected abstract void HideProgress();

        /// <summary>
        /// Brief message to show user like "Saving..."
        /// Immediately overwrites existing message
        /// </summary>
        /// <param name="inMessage"></param>
        public virtual void ShowMessage(string inMessage)
        {
            UpdateMessage(inMessage);
        }

        /// <summary>
        /// Clears brief message to show user like "Saving..."
        /// Immediately overwrites existing message
        /// </summary>
        public virtual void ClearMessage()
        {
            UpdateMessage("");
        }

        // Add a temporary message to be shown to the user
        // Typically expected to be short/ephemeral messages lasting a few seconds like "saving"
        public virtual void AddMessage(string inMessage)
        {
            if (mCurMessage != null) {
                mMessages.Enqueue(mCurMessage);
            }
            mCurMessage = inMessage;
            UpdateMessage(inMessage);
        }

        public virtual void RemoveMessage()
        {
            if (mMessages.Count == 0)
            {
                mCurMessage = null;
                ClearMessage();
            }
            else
            {
                mCurMessage = mMessages.Dequeue();
                UpdateMessage(mCurMessage);
            }
        }

        /// <summary>
        /// Updates status accordingly
        /// </summary>
        /// <param name="inMessage"></param>
        /// <param name="inIndefinte"></param>
        public virtual void StartTask(string inMessage, bool inIndefinte)
        {
            mIsIndefinte = inIndefinte;
            ShowMessage(inMessage);
            ShowProgress(mIsIndefinte);
            if (!mIsIndefinte)
            {
                SetProgress(0.0);
            }
        }

        // Update a task. 
        // Note that when in-determinate, there is no progress to update
        public virtual void UpdateTask(double inPercentComplete)
        {
            if (!mIsIndefinte)
            {
                SetProgress(inPercentComplete);
            }
        }

        // Update a task with a new message
        // Note that when in-determinate, there is no progress to update
        public virtual void UpdateTask(double inPercentComplete, string inMessage)
        {
            UpdateMessage(inMessage);
            if (!mIsIndefinte)
            {
                SetProgress(inPercentComplete);
            }
        }

        public virtual void StopTask()
        {
            HideProgress();
            ClearMessage();
        }
    }
}
