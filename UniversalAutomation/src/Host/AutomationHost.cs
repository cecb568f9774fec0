/*
 * Provides a PowerShell host for job runspaces. AutomationHost holds one
 * AutomationHostUserInterface, which hands each prompt, read and write to the IProtocol given at
 * construction, so answers and output go wherever that protocol sends them. The raw interface
 * reports a fixed 120-column window and throws NotSupportedException for any buffer or key access.
 * Nested prompts throw as well. SetShouldExit only records the exit code, which is left for the
 * host's owner to read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;

namespace UniversalAutomation.Host
{
    /// <summary>
    /// The host of a job's runspace: its user interface writes, prompts and reads through the
    /// protocol, so the server stores what a script shows and answers what it asks.
    /// </summary>
    class AutomationHost : PSHost
    {
        /// <summary>
        /// The one user interface for the host's whole life, bound to the same protocol.
        /// </summary>
        private readonly AutomationHostUserInterface _ui;

        public AutomationHost(IProtocol protocol)
        {
            _ui = new AutomationHostUserInterface(protocol);
        }

        /// <summary>
        /// Holds the value passed to SetShouldExit and stays 0 when no exit code is set.
        /// </summary>
        public int ExitCode { get; private set; }

        public override string Name => "UniversalAutomationHost";

        /// <summary>
        /// The version of the assembly that holds this host.
        /// </summary>
        public override Version Version => typeof(AutomationHost).Assembly.GetName().Version;

        /// <summary>
        /// A new id for each host instance, fixed for its life.
        /// </summary>
        public override Guid InstanceId { get; } = Guid.NewGuid();

        public override PSHostUserInterface UI => _ui;

        /// <summary>
        /// Read on each call, on the calling thread, not captured at construction.
        /// </summary>
        public override CultureInfo CurrentCulture => CultureInfo.CurrentCulture;

        public override CultureInfo CurrentUICulture => CultureInfo.CurrentUICulture;

        public override void SetShouldExit(int exitCode)
        {
            // Only records the code and does not stop the runspace.
            ExitCode = exitCode;
        }

        public override void EnterNestedPrompt()
        {
            // Calls that would enter a nested prompt fail here with this exception.
            throw new NotSupportedException("A job has no interactive prompt to nest.");
        }

        public override void ExitNestedPrompt()
        {
            throw new NotSupportedException("A job has no interactive prompt to nest.");
        }

        // A job has no console to hand over to a native program, so there is nothing to do when
        // one starts or ends.
        public override void NotifyBeginApplication()
        {
        }

        public override void NotifyEndApplication()
        {
        }
    }

    class AutomationHostUserInterface : PSHostUserInterface
    {
        private readonly IProtocol _protocol;

        public AutomationHostUserInterface(IProtocol protocol)
        {
            _protocol = protocol;
        }

        /// <summary>
        /// One raw interface for the life of this user interface.
        /// </summary>
        public override PSHostRawUserInterface RawUI { get; } = new AutomationHostRawUserInterface();

        /// <summary>
        /// The field values come back exactly as the protocol returns them.
        /// </summary>
        public override Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions) => _protocol.Prompt(caption, message, descriptions);

        /// <summary>
        /// The protocol returns the index of the chosen entry in choices.
        /// </summary>
        public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice) => _protocol.PromptForChoice(caption, message, choices, defaultChoice);

        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName) => _protocol.PromptForCredential(caption, message, userName, targetName);

        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options) => _protocol.PromptForCredential(caption, message, userName, targetName, allowedCredentialTypes, options);

        public override string ReadLine() => _protocol.ReadLine();

        public override SecureString ReadLineAsSecureString() => _protocol.ReadLineAsSecureString();

        public override void Write(string value) => _protocol.Write(value);

        public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value) => _protocol.Write(foregroundColor, backgroundColor, value);

        public override void WriteDebugLine(string message) => _protocol.WriteDebugLine(message);

        public override void WriteErrorLine(string value) => _protocol.WriteErrorLine(value);

        public override void WriteLine(string value) => _protocol.WriteLine(value);

        public override void WriteProgress(long sourceId, ProgressRecord record) => _protocol.WriteProgress(sourceId, record);

        public override void WriteVerboseLine(string message) => _protocol.WriteVerboseLine(message);

        public override void WriteWarningLine(string message) => _protocol.WriteWarningLine(message);
    }

    /// <summary>
    /// A job's window has a fixed size and no screen buffer, so formatting knows its width.
    /// </summary>
    class AutomationHostRawUserInterface : PSHostRawUserInterface
    {
        public override ConsoleColor BackgroundColor { get; set; } = ConsoleColor.Black;
        public override ConsoleColor ForegroundColor { get; set; } = ConsoleColor.White;
        /// <summary>
        /// 120 columns match the window width, so formatted output wraps at 120. The height is 3000
        /// lines.
        /// </summary>
        public override Size BufferSize { get; set; } = new Size(120, 3000);
        public override Coordinates CursorPosition { get; set; }
        public override int CursorSize { get; set; }
        /// <summary>
        /// A fixed 120 by 50 window unless something sets it.
        /// </summary>
        public override Size WindowSize { get; set; } = new Size(120, 50);
        public override Coordinates WindowPosition { get; set; }
        public override string WindowTitle { get; set; } = string.Empty;
        /// <summary>
        /// Both maximums follow WindowSize, so setting the window also changes them.
        /// </summary>
        public override Size MaxPhysicalWindowSize => WindowSize;
        public override Size MaxWindowSize => WindowSize;
        /// <summary>
        /// Never reports a pending key, matching ReadKey, which always throws.
        /// </summary>
        public override bool KeyAvailable => false;

        /// <summary>
        /// Nothing is buffered, so there is nothing to flush.
        /// </summary>
        public override void FlushInputBuffer()
        {
        }

        /// <summary>
        /// Each buffer operation throws, since no cell contents are kept.
        /// </summary>
        public override BufferCell[,] GetBufferContents(Rectangle rectangle) => throw new NotSupportedException("A job has no screen buffer.");

        public override KeyInfo ReadKey(ReadKeyOptions options) => throw new NotSupportedException("A job has no keyboard.");

        public override void ScrollBufferContents(Rectangle source, Coordinates destination, Rectangle clip, BufferCell fill) => throw new NotSupportedException("A job has no screen buffer.");

        public override void SetBufferContents(Coordinates origin, BufferCell[,] contents) => throw new NotSupportedException("A job has no screen buffer.");

        public override void SetBufferContents(Rectangle rectangle, BufferCell fill) => throw new NotSupportedException("A job has no screen buffer.");
    }
}
