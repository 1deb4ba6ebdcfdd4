/*
 * Output target shown when the program runs with /ui. Each Write replaces the whole text box
 * content, so several lines appear together only when they are collected with StartBuffer and
 * written at once by FlushBuffer. The window cannot be closed until AllowClose enables the close
 * button, and the action given to AllowClose runs while the window is closing. UI changes go
 * through the window's Dispatcher, so they can be requested from the background task that runs the
 * command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Oblatix.ManicTime.Mtc.Outputs;

namespace Oblatix.ManicTime.Mtc
{
    /// <summary>
    /// Interaction logic for OutputWindow.xaml
    /// </summary>
    public partial class OutputWindow : IOutput
    {
        private List<string> _buffer;
        private Action _actionAfterClose;

        public OutputWindow()
        {
            InitializeComponent();
            // Starts in message mode: centred text, the window's own font and a height of 150.
            SetConsoleMode(false);
        }

        public void SetTitle(string title)
        {
            // Example: 'Backup' gives 'Backup - ManicTime', and a null or empty title gives
            // 'ManicTime'.
            Title = string.IsNullOrEmpty(title) ? "ManicTime" : string.Format("{0} - ManicTime", title);
        }

        private void Write(string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            InvokeUi(() => OutputTextBox.Text = value);
        }

        public void AllowClose(Action actionAfterClose)
        {
            _actionAfterClose = actionAfterClose;
            InvokeUi(() => CloseButton.IsEnabled = true);
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void InvokeUi(Action action)
        {
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Closing is cancelled while the close button is disabled. Once it is enabled, the stored
        /// after-close action, if any, runs before the window closes.
        /// </summary>
        private void OutputWindow_OnClosing(object sender, CancelEventArgs e)
        {
            if (CloseButton.IsEnabled)
            {
                if (_actionAfterClose != null)
                    _actionAfterClose();                    
            }
            else 
                e.Cancel = true;

            e.Cancel = !CloseButton.IsEnabled;
        }

        public void WriteLine(string format, params object[] args)
        {
            if (_buffer != null)
                _buffer.Add(string.Format(format, args));
            else
                Write(string.Format(format, args));
        }

        public void StartBuffer()
        {
            _buffer = new List<string>();
        }

        /// <summary>
        /// StartBuffer must have been called first. Resetting the buffer to null makes later lines
        /// go straight to Write again.
        /// </summary>
        public void FlushBuffer()
        {
            Write(string.Join(Environment.NewLine, _buffer));
            _buffer = null;
        }

        public void SetConsoleMode(bool consoleMode)
        {
            InvokeUi(() =>
                {
                    OutputTextBox.TextAlignment = consoleMode ? TextAlignment.Left : TextAlignment.Center;
                    OutputTextBox.FontFamily = consoleMode ? new FontFamily("Consolas") : FontFamily;
                    Height = consoleMode ? 300 : 150;
                });
        }
    }
}
