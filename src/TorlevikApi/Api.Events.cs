using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace TorlevikApi
{
    public class ZstoperrorEventArgs : EventArgs
    {
        public bool Handled;
        public string Title;
        public string ExceptionMsg;
        public string SmartMsg;
        public string LocalMsg;
        public Exception Exception;
        public SqlCommand Command;
    }

    public class StopEventArgs : EventArgs
    {
        public bool Handled;
        public string Message;
    }

    public class WaitMessageEventArgs : EventArgs
    {
        public bool Handled;
        public string Message;
    }

    public class WaitClearEventArgs : EventArgs
    {
        public bool Handled;
    }

    /// <summary>The paint handler that the library binds to the windows it paints (none when null).</summary>
    public static class BindEvent
    {
        public static PaintEventHandler BindEventPaint;
    }

    public static partial class Api
    {
        public delegate void ZstoperrorEventHandler(object sender, ZstoperrorEventArgs e);
        public delegate void StopEventHandler(object sender, StopEventArgs e);
        public delegate void WaitMessageEventHandler(object sender, WaitMessageEventArgs e);
        public delegate void WaitClearEventHandler(object sender, WaitClearEventArgs e);

        /// <summary>Raised for an SQL error; a handler that shows it sets Handled.</summary>
        public static event ZstoperrorEventHandler ZstoperrorEvent;
        /// <summary>Raised for a message to stop on; a handler that shows it sets Handled.</summary>
        public static event StopEventHandler StopEvent;
        public static event WaitMessageEventHandler WaitMessageEvent;
        public static event WaitClearEventHandler WaitClearEvent;

        /// <summary>A text added to the next SQL error report (what was being done), then cleared.</summary>
        public static string ZstoperrorString1 = "";

        public static bool IsWaitMessageEventDefined()
        {
            return WaitMessageEvent != null;
        }

        public static bool IsWaitClearEventDefined()
        {
            return WaitClearEvent != null;
        }

        /// <summary>Shows a message and waits for the user, through StopEvent when the program handles it.</summary>
        public static void Stop(string message)
        {
            StopEventArgs args = new StopEventArgs();
            args.Message = message;
            StopEventHandler handler = StopEvent;
            if (handler != null)
                handler(null, args);
            if (!args.Handled)
                MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        /// <summary>Asks a yes/no question; true for yes.</summary>
        public static bool Answer(string question, string title)
        {
            return MessageBox.Show(question, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>Closes the wait window, through WaitClearEvent.</summary>
        public static void WaitClear()
        {
            WaitClearEventHandler handler = WaitClearEvent;
            if (handler != null)
                handler(null, new WaitClearEventArgs());
        }

        /// <summary>
        /// Reports an SQL error: keeps it in LastError and, unless IsWeb (errors kept quiet), raises
        /// ZstoperrorEvent, or shows it when no handler does.
        /// </summary>
        public static void Zstoperror(string title, SqlCommand command, Exception exception)
        {
            LastError = exception.Message;
            ZstoperrorEventArgs args = new ZstoperrorEventArgs();
            args.Title = title;
            args.Exception = exception;
            args.ExceptionMsg = exception.Message;
            args.LocalMsg = ZstoperrorString1;
            args.Command = command;
            ZstoperrorString1 = "";
            if (IsWeb)
                return;
            ZstoperrorEventHandler handler = ZstoperrorEvent;
            if (handler != null)
                handler(null, args);
            if (!args.Handled)
                MessageBox.Show(args.LocalMsg + Environment.NewLine + args.ExceptionMsg, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }
    }
}
