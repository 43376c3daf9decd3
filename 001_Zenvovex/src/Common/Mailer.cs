/*
 * Sends a MimeMessage over SMTP with MailKit and then stores a copy in the IMAP Sent folder, or
 * saves a message straight to Drafts. Both public methods take the mailbox settings from the
 * EmailSettings given to the constructor and keep them in a shared field. Each then maps the
 * encryption setting text to a socket option, connects, logs in with a password decrypted through
 * EncryptConfigs, acts, and disconnects. Every failure handled here is reported in a message box
 * and ends the call. Both methods are async void, so callers cannot await them or see when they
 * finish.
 */
using MailKit.Net.Imap;
using MailKit.Net.Smtp;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using System;
using System.Windows;
using Zenvovex.Common;
using Zenvovex.Models;

namespace Zenvovex.Common
{
  class Mailer
  {
    private readonly EmailSettings _emailSettings;
    /// <summary>
    /// Shared by Send and SaveToFolder, it keeps the last non-null MailBox seen, so a later null
    /// MailBox does not clear it.
    /// </summary>
    private Zenvovex.Models.MailBoxProperties mailBoxProperties;

    public Mailer(EmailSettings emailSettings)
    {
      _emailSettings = emailSettings;
    }

    /// <summary>
    /// The settings are read again on every call. When MailBox is null, the properties from an
    /// earlier call are reused; with none, a message is shown and nothing is sent.
    /// </summary>
    public async void Send(MimeMessage emailMessage)
    {
      if (_emailSettings.MailBox != null)
      {
        mailBoxProperties = _emailSettings.MailBox;
      }
      if (mailBoxProperties == null)
      {
        Helper.ShowMessageBox("Mailbox settings are not configured.");
        return;
      }

      using (var client = new SmtpClient())
      {
        // Any text other than "None", "SslOnConnect" or "StartTls", null included, leaves the
        // option at Auto.
        SecureSocketOptions _secureSocketOptions = SecureSocketOptions.Auto;
        if (mailBoxProperties.SmtpEncryption == "None")
        {
          _secureSocketOptions = SecureSocketOptions.None;
        }
        else if (mailBoxProperties.SmtpEncryption == "SslOnConnect")
        {
          _secureSocketOptions = SecureSocketOptions.SslOnConnect;
        }
        else if (mailBoxProperties.SmtpEncryption == "StartTls")
        {
          _secureSocketOptions = SecureSocketOptions.StartTls;
        }
        try
        {
          await client.ConnectAsync(mailBoxProperties.SmtpServer, mailBoxProperties.SmtpPort, _secureSocketOptions);
        }
        catch (MailKit.Net.Smtp.SmtpCommandException ex)
        {
          Helper.ShowMessageBox($"StatusCode: {ex.StatusCode}, Error trying to connect: {ex.Message}");
          return;
        }
        catch (MailKit.Net.Smtp.SmtpProtocolException ex)
        {
          Helper.ShowMessageBox($"Protocol error while trying to connect: {ex.Message}");
          return;
        }
        catch (Exception ex)
        {
          Helper.ShowMessageBox($"Error trying to connect: {ex.Message}");
          return;
        }

        try
        {
          // If the stored password cannot be decrypted, DecryptString gives an empty SecureString,
          // so login is tried with an empty password and the failure shows as the authentication
          // message.
          string _password = EncryptConfigs.ToInsecureString(EncryptConfigs.DecryptString(mailBoxProperties.SmtpPassword));
          await client.AuthenticateAsync(mailBoxProperties.SmtpUserName, _password);
        }
        catch (MailKit.Security.AuthenticationException)
        {
          Helper.ShowMessageBox("Invalid user name or password.");
          return;
        }
        catch (MailKit.Net.Smtp.SmtpCommandException ex)
        {
          Helper.ShowMessageBox($"StatusCode: {ex.StatusCode}, Error trying to connect: {ex.Message}");
          return;
        }
        catch (MailKit.Net.Smtp.SmtpProtocolException ex)
        {
          Helper.ShowMessageBox($"Protocol error while trying to connect: {ex.Message}");
          return;
        }

        try
        {
          await client.SendAsync(emailMessage);
          // SaveToFolder is async void and is not awaited here. It opens its own IMAP session and
          // continues after its first await, so the success message below does not wait for the
          // copy, and a save error shows its own message.
          SaveToFolder(emailMessage, "Sent");
          Helper.ShowMessageBox("Message successfully sent");
        }
        catch (MailKit.Net.Smtp.SmtpCommandException ex)
        {
          Helper.ShowMessageBox($"StatusCode: {ex.StatusCode}, Error trying to send: {ex.Message}");
          return;
        }
        catch (MailKit.Net.Smtp.SmtpProtocolException ex)
        {
          Helper.ShowMessageBox($"Protocol error while trying to connect: {ex.Message}");
          return;
        }
        // Early returns skip this QUIT, but leaving the using block still disposes the client.
        await client.DisconnectAsync(true);
      }
    }

    /// <summary>
    /// Store a MimeMessage into an IMAP folder of choice
    /// </summary>
    /// <param name="emailMessage"></param>
    /// <param name="imapFolder">Sent or Draft</param>
    public async void SaveToFolder(MimeMessage emailMessage, string imapFolder)
    {
      if (_emailSettings.MailBox != null)
      {
        mailBoxProperties = _emailSettings.MailBox;
      }
      if (mailBoxProperties == null)
      {
        Helper.ShowMessageBox("Mailbox settings are not configured.");
        return;
      }

      var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

      using (var client = new ImapClient())
      {
        SecureSocketOptions _secureSocketOptions = SecureSocketOptions.Auto;
        if (mailBoxProperties.ImapEncryption == "None")
        {
          _secureSocketOptions = SecureSocketOptions.None;
        }
        else if (mailBoxProperties.ImapEncryption == "SslOnConnect")
        {
          _secureSocketOptions = SecureSocketOptions.SslOnConnect;
        }
        else if (mailBoxProperties.ImapEncryption == "StartTls")
        {
          _secureSocketOptions = SecureSocketOptions.StartTls;
        }
        try
        {
          await client.ConnectAsync(mailBoxProperties.ImapServer, mailBoxProperties.ImapPort, _secureSocketOptions);
        }
        catch (Exception ex)
        {
          Helper.ShowMessageBox($"Error connecting to server: {ex.Message}");
          return;
        }

        try
        {
          // Same password handling as in Send, but any exception here, not only authentication
          // ones, ends the call with one message.
          string _password = EncryptConfigs.ToInsecureString(EncryptConfigs.DecryptString(mailBoxProperties.ImapPassword));
          await client.AuthenticateAsync(mailBoxProperties.ImapUserName, _password);
        }
        catch (Exception ex)
        {
          Helper.ShowMessageBox($"Error authenticating: {ex.Message}");
          return;
        }

        // Any imapFolder other than "Sent" or "Draft" appends nothing, and the session only
        // connects, logs in and disconnects. Saving to Sent shows no message on success, while
        // Draft does.
        if (imapFolder == "Sent")
        {
          // Appending needs no server capability; a failure, such as a server without special
          // folders, is shown. The same applies to drafts.
          try
          {
            await client.GetFolder(MailKit.SpecialFolder.Sent).AppendAsync(emailMessage);
          }
          catch (Exception ex)
          {
            Helper.ShowMessageBox($"Error saving message: {ex.Message}");
            return;
          }
        }
        else if (imapFolder == "Draft")
        {
          try
          {
            await client.GetFolder(MailKit.SpecialFolder.Drafts).AppendAsync(emailMessage);
            Helper.ShowMessageBox("Message saved in draft folder");
          }
          catch (Exception ex)
          {
            Helper.ShowMessageBox($"Error savimg message: {ex.Message}");
            return;
          }
        }
        await client.DisconnectAsync(true);
      }
    }
  }
}
