/*
 * Defines the calls a job host makes to the server. AutomationHostUserInterface forwards each
 * user-interface call to the member of the same name and signature here, so an implementation
 * decides where writes go and where answers to prompts come from. ReportRunspaceId is not called
 * from the user interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;

namespace UniversalAutomation.Host
{
    /// <summary>
    /// What a job's host sends to the server: its writes, its progress, its runspace and the
    /// questions that a user answers.
    /// </summary>
    interface IProtocol
    {
        /// <summary>
        /// Not called from AutomationHostUserInterface.
        /// </summary>
        void ReportRunspaceId(int id);
        Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions);
        int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice);
        /// <summary>
        /// Both credential overloads mirror PSHostUserInterface, so each host call maps to one
        /// member.
        /// </summary>
        PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options);
        PSCredential PromptForCredential(string caption, string message, string userName, string targetName);
        string ReadLine();
        SecureString ReadLineAsSecureString();
        void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value);
        void Write(string value);
        void WriteDebugLine(string message);
        void WriteErrorLine(string value);
        void WriteLine(string value);
        /// <summary>
        /// sourceId is passed through unchanged from the host call.
        /// </summary>
        void WriteProgress(long sourceId, ProgressRecord record);
        void WriteVerboseLine(string message);
        void WriteWarningLine(string message);
    }
}
