/*
 * Groups the mail configuration: which sending paths are enabled, one mailbox's IMAP and SMTP
 * connection details, and a template path. EmailSettings composes an EmailActionOption and a
 * MailBoxProperties and adds TemplatePath. The mailbox values can only be given through its
 * constructor, because its properties have getters only, while the options and the settings object
 * stay freely settable.
 */
using System;
using System.Security.Cryptography;
using Zenvovex.Common;

namespace Zenvovex.Models
{
    public class EmailActionOption
    {
        public bool SmtpEnabled { get; set; }
        public bool MailclientEnabled { get; set; }
        public bool SystemGenerated { get; set; }

    }

    /// <summary>
    /// The Serializable attribute lets .NET runtime serializers handle this type; with get-only
    /// auto-properties it is their backing fields that get written and read.
    /// </summary>
    [Serializable]
    public class MailBoxProperties
    {
        /// <summary>
        /// All thirteen values are set here and cannot change afterwards, so a changed mailbox
        /// means building a new instance. The parameter order puts imapEncryption right after
        /// imapPort, which differs from the order of the property declarations, so arguments must
        /// follow this signature.
        /// </summary>
        public MailBoxProperties(string name, string emailAddress, string imapUserName, string imapPassword, string imapServer, int imapPort,
            string imapEncryption, string smtpUserName, string smtpPassword, string smtpServer, int smtpPort, string smtpEncryption, bool draftsOnly)
        {
            Name = name;
            EmailAddress = emailAddress;
            ImapUserName = imapUserName;
            ImapPassword = imapPassword;
            ImapServer = imapServer;
            ImapPort = imapPort;
            ImapEncryption = imapEncryption;

            SmtpUserName = smtpUserName;
            SmtpPassword = smtpPassword;
            SmtpServer = smtpServer;
            SmtpPort = smtpPort;
            SmtpEncryption = smtpEncryption;

            DraftsOnly = draftsOnly;
        }

        public string Name { get; }
        public string EmailAddress { get; }
        public string ImapUserName { get; }
        public string ImapPassword { get; }
        public string ImapServer { get; }
        public int ImapPort { get; }
        public string SmtpUserName { get; }
        public string SmtpPassword { get; }
        public string SmtpServer { get; }
        public int SmtpPort { get; }
        public string SmtpEncryption { get; }
        public string ImapEncryption { get; }

        public bool DraftsOnly { get; }
       

    }

    public class EmailSettings
    {
        public EmailActionOption EmailActionOptions { get; set; }
        public MailBoxProperties MailBox { get; set; }
        public string TemplatePath { get; set; }
    }
}
