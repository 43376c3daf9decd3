/*
 * Backs a settings panel: its controls are filled from previously saved settings, edits are
 * mirrored into a ZenvovexSettingsVM, and two save buttons serialize that view model to JSON files
 * under the roaming AppData folder. The constructor copies the saved option objects into the
 * saved* fields before any control loads. Each control's Loaded handler then reads its field,
 * picks the saved value or a fixed default, and pushes that value into both the control and the
 * view model. Click and SelectionChanged handlers keep the view model in step with later edits.
 * Document options go to zenvovexsettings.json and mail options to emailsettings.json. Two test
 * buttons open short-lived MailKit IMAP and SMTP connections to check the entered server and
 * login.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenvovex.Common;
using Zenvovex.Models;
using Zenvovex.ViewModels;
using Telerik.Windows.Controls;

using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MailKit.Net.Smtp;
using MimeKit;

namespace Zenvovex.Views
{
    /// <summary>
    /// Interaction logic for ZenvovexSettingsView.xaml
    /// </summary>
    public partial class ZenvovexSettingsView : UserControl
    {
        /// <summary>
        /// Resolved once per process to the current user's roaming application data folder, and
        /// shared by every instance of the view.
        /// </summary>
        static string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// All three paths sit under the roaming AppData folder in a "Zenvovex" subfolder, for
        /// example "%AppData%\Zenvovex\emailsettings.json".
        /// </summary>
        static string savedSettingsFolder = appDataFolder + @"\Zenvovex";
        /// <summary>
        /// Written by BtnSaveSettings_Click, which puts the itinerary and e-ticket options together
        /// in one JSON object.
        /// </summary>
        static string savedSettingsPath = appDataFolder + @"\Zenvovex\" + "zenvovexsettings.json";
        /// <summary>
        /// Written by BtnSaveEmailSettings_Click, which puts the mailbox properties and the chosen
        /// send mode together in one JSON object.
        /// </summary>
        static string savedEmailSettingsPath = appDataFolder + @"\Zenvovex\" + "emailsettings.json";
        /// <summary>
        /// Static, so every view instance shares it; each document-settings save overwrites it with
        /// the newest serialized JSON.
        /// </summary>
        static string jsonString = null;

        /// <summary>
        /// Static and shared across instances. Each e-mail save stores its newest options here, and
        /// the emailSettings initializer reads both fields when a view is constructed. A view built
        /// later in the same process therefore starts with the values of the last save; before any
        /// save, both are null.
        /// </summary>
        static EmailActionOption emailActionOptions = null;
        /// <summary>
        /// Set together with emailActionOptions on each e-mail save, from GetMailBoxProperties.
        /// </summary>
        static MailBoxProperties mailboxProperties = null;
        /// <summary>
        /// Created when the type is first used. The two connection test handlers declare locals
        /// with these same names inside their using blocks, and those locals hide these fields
        /// there.
        /// </summary>
        static ImapClient imapClient = new ImapClient();
        static SmtpClient smtpClient = new SmtpClient();

        /// <summary>
        /// These four fields hold the item last picked in each template or format combo box. The
        /// SelectionChanged handlers set them at the same time as the matching ID in the view
        /// model.
        /// </summary>
        ItineraryTempate sItinTemplate;
        DocumentType sItinDocumentType;
        ItineraryTempate sEtktTemplate;
        DocumentType sEtktDocumentType;

        /// <summary>
        /// Hold the last picked encryption entries; they are set by
        /// CmbSmtpEncryption_SelectionChanged and CmbImapEncryption_SelectionChanged.
        /// </summary>
        EncryptionOption sSmtpEncryptionOption;
        EncryptionOption sImapEncryptionOption;

        ArrayList zenvovexSettingsList = new ArrayList();

        /// <summary>
        /// One view model per view. LoadSavedSettings reads its SavedZenvovexSettings and
        /// SavedEmailSettings, and every Loaded, Click and SelectionChanged handler writes into it.
        /// The save buttons read it back through GetItineraryOptions, GetEticketOptions,
        /// GetMailBoxProperties and GetEmailActionOptions.
        /// </summary>
        ZenvovexSettingsVM zenvovexSettingsVM = new ZenvovexSettingsVM();
        /// <summary>
        /// Supplies the JSON serialization used by both save buttons, and the e-mail address check
        /// used on save and on load.
        /// </summary>
        Common.Utils util = new Common.Utils();

        /// <summary>
        /// Set only by LoadSavedSettings, and null when the matching saved section is absent; the
        /// Loaded handlers treat null as "nothing saved". No handler here changes them afterwards,
        /// so a control that loads again shows the values from construction time, not those of a
        /// later save.
        /// </summary>
        ItineraryOptions saveditineraryOptions;
        EticketOptions savedEticketOptions;
        EmailActionOption savedEmailActionOptions;
        MailBoxProperties savedMailboxProperties;
        EmailSettings savedEmailSettings;

        /// <summary>
        /// Each list is replaced with fresh entries in its combo box's Loaded handler and holds
        /// nothing before that handler runs.
        /// </summary>
        ObservableCollection<ItineraryTempate> itineraryTempateList = new ObservableCollection<ItineraryTempate>();
        ObservableCollection<ItineraryTempate> etktTempateList = new ObservableCollection<ItineraryTempate>();
        ObservableCollection<EncryptionOption> smtpEncryptionList = new ObservableCollection<EncryptionOption>();
        ObservableCollection<EncryptionOption> imapEncryptionList = new ObservableCollection<EncryptionOption>();

        /// <summary>
        /// Runs at construction and copies whatever the two static fields hold at that moment.
        /// BtnSaveEmailSettings_Click overwrites both properties before each save.
        /// </summary>
        EmailSettings emailSettings = new EmailSettings
        {
            EmailActionOptions = emailActionOptions,
            MailBox = mailboxProperties
        };

        /// <summary>
        /// Creating the view reads the saved state only once; all control values come from the
        /// later Loaded events.
        /// </summary>
        public ZenvovexSettingsView()
        {
            // InitializeComponent must run first so the named controls exist. LoadSavedSettings
            // then fills the saved* fields. WPF raises Loaded only once the view is shown, so
            // every Loaded handler already finds these fields set.
            InitializeComponent();
            LoadSavedSettings();
        }

        /// <summary>
        /// Reads the zenvovexsettings.json file and assigns values to the settings controls
        /// </summary>
        private void LoadSavedSettings()
        {
            // SavedZenvovexSettings is null when nothing was saved. The saved* option fields then
            // stay null, and each Loaded handler uses its own default.
            if (zenvovexSettingsVM.SavedZenvovexSettings != null)
            {
                this.saveditineraryOptions = zenvovexSettingsVM.SavedZenvovexSettings.ItineraryOptions;
                this.savedEticketOptions = zenvovexSettingsVM.SavedZenvovexSettings.EticketOptions;
            }

            // Checked separately from the document settings, so either group can be missing while
            // the other still loads its saved values.
            if(zenvovexSettingsVM.SavedEmailSettings != null)
            {
                this.savedEmailActionOptions = zenvovexSettingsVM.SavedEmailSettings.EmailActionOptions;
                this.savedMailboxProperties = zenvovexSettingsVM.SavedEmailSettings.MailBox;
                this.savedEmailSettings = zenvovexSettingsVM.SavedEmailSettings;
            }            
        }

        /// <summary>
        /// Creates the zenvovexsettings.json file in the specified directory
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="text"></param>
        private Boolean SaveSettings(String filePath, String text)
        {
            // Starts true and becomes false only in the catch, so an exception from the write is
            // the only failure a caller can see.
            Boolean isSaveSuccessful = true;

            try
            {                
                // WriteAllText creates the file or replaces its whole content, and it does not
                // create folders. If the Zenvovex folder is absent, the resulting
                // DirectoryNotFoundException lands in the catch below.
                File.WriteAllText(@filePath, text);

            }catch(Exception ex)
            {
                // Any exception, whether from a bad path or denied access, is shown in a popup
                // with its message and turned into a false return; callers close their window only
                // on true.
                isSaveSuccessful = false;
                Helper.ShowPopup(ex.Message, 10);
            }

            // True means the whole text was written; false means the popup has already told the
            // user why.
            return isSaveSuccessful;
        }

        /// <summary>
        /// Evemnt handler for the Selection change of the Itinerary Document template combo box
        /// Sets the selected value to the itinerary view model
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbItinDocumentTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection handlers in this view skip events where nothing is selected, so a cleared
            // selection never overwrites the stored value.
            ComboBox comboSender = sender as ComboBox;

            if (comboSender.SelectedItem != null)
            {
                sItinTemplate = (ItineraryTempate)comboSender.SelectedItem;
                // The view model gets the ItinID, such as standard_v2, not the display name; that
                // ID is what gets saved and later looked up again.
                zenvovexSettingsVM.SelectedItinTemplate = sItinTemplate.ItinID;
            }
        }

        /// <summary>
        /// Event handler for the loaded event of the Itinerary documnet template combo box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbItinDocumentTemplate_Loaded(object sender, RoutedEventArgs e)
        {
            // This string only names the default. When nothing is saved, selectedIndex 1 alone
            // picks Standard Version, the entry whose ItinID is standard.
            string selecteditionID = "standard";
            int selectedIndex = 1;

            // Order matters: the fallback index 1 points at standard, and a saved ID is turned
            // into its position in this list.
            itineraryTempateList = new ObservableCollection<ItineraryTempate>
            {
                new ItineraryTempate
                {
                    ItinID ="simple",
                    ItineraryName = "Simple Table"
                },
                new ItineraryTempate
                {
                    ItinID = "standard",
                    ItineraryName = "Standard Version"
                },
                 new ItineraryTempate
                {
                    ItinID = "standard_table",
                    ItineraryName = "Standard Version (table)"
                },
                new ItineraryTempate
                {
                    ItinID = "standard_v2",
                    ItineraryName = "Standard Version 2"
                },
                new ItineraryTempate
                {
                    ItinID = "detailed",
                    ItineraryName = "Detailed"
                },
                new ItineraryTempate
                {
                    ItinID = "visaitinerary",
                    ItineraryName = "Visa Itinerary"
                },
            };

            (sender as ComboBox).ItemsSource = itineraryTempateList;

            ComboBox dt = sender as ComboBox;

            // With nothing saved, the default index stays in use.
            if (saveditineraryOptions != null)
            {
                selecteditionID = saveditineraryOptions.SelectedTemplate;
                // A saved SelectedTemplate of detailed matches the fifth entry, so IndexOf returns
                // 4 and Detailed is selected. The saved ID must equal one of the six ItinIDs
                // exactly, with the same letter case. First throws InvalidOperationException when
                // none matches, null included.
                selectedIndex = itineraryTempateList.IndexOf(itineraryTempateList.Where(it => it.ItinID == selecteditionID).First());
            }
            
            // ItemsSource is set first because the selected item must come from the list. Setting
            // it raises SelectionChanged, which writes the ItinID into the view model, so a combo
            // box the user never touches still saves the value it shows.
            dt.SelectedItem = itineraryTempateList[selectedIndex];
        }

        /// <summary>
        /// Stores the TypeID, docx or pdf, as the itinerary output format in the view model.
        /// </summary>
        private void CmbItinDocumentFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboSender = sender as ComboBox;

            if (comboSender.SelectedItem != null)
            {
                sItinDocumentType = (DocumentType)comboSender.SelectedItem;
                zenvovexSettingsVM.SelectedItinDocumentType = sItinDocumentType.TypeID;
            }
        }


        /// <summary>
        /// Fills the two-entry format list and selects the saved format, or pdf by default.
        /// </summary>
        private void CmbItinDocumentFormat_Loaded(object sender, RoutedEventArgs e)
        {
            //Default fallback values for when there are no saved settings
            string selectedTypeID = "pdf";
            // Index 1 is pdf in the list below, matching the fallback string.
            int selectedIndex = 1;

            ObservableCollection<DocumentType> DocumentTypes = new ObservableCollection<DocumentType>
            {
                new DocumentType
                {
                    TypeID = "docx",
                    TypeName = "Word Document"
                },
                new DocumentType
                {
                    TypeID = "pdf",
                    TypeName = "PDF Document"
                }
            };

            (sender as ComboBox).ItemsSource = DocumentTypes;

            ComboBox cmb = sender as ComboBox;

            if (saveditineraryOptions != null)
            {
                selectedTypeID = saveditineraryOptions.SDocumentType;
                // A saved docx gives index 0 and pdf gives 1. Any other saved text has no match,
                // and First throws.
                selectedIndex = DocumentTypes.IndexOf(DocumentTypes.Where(it => it.TypeID == selectedTypeID).First());
            }
            
            // Raises SelectionChanged, so the view model gets the TypeID even if the user never
            // opens the list.
            cmb.SelectedItem = DocumentTypes[selectedIndex];
        }

        /// <summary>
        /// Same pattern as the itinerary template, but the ItinID goes to SelectedEtktTemplate.
        /// </summary>
        private void CmbEtktDocumentTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboSender = sender as ComboBox;

            if (comboSender.SelectedItem != null)
            {
                sEtktTemplate = (ItineraryTempate)comboSender.SelectedItem;
                zenvovexSettingsVM.SelectedEtktTemplate = sEtktTemplate.ItinID;
            }
        }

        /// <summary>
        /// Fills the e-ticket template list and selects the saved template, or default.
        /// </summary>
        private void CmbEtktDocumentTemplate_Loaded(object sender, RoutedEventArgs e)
        {
            // The e-ticket list starts with default, so the fallback index here is 0, not 1 as in
            // the itinerary list.
            string selecteditionID = "default";
            int selectedIndex = 0;

            // Several IDs also appear in the itinerary list, but at other positions: standard is
            // index 2 here and index 1 there. A saved ID is therefore always looked up in this
            // list, never reused as an index from the other one.
            etktTempateList = new ObservableCollection<ItineraryTempate>
            {
                new ItineraryTempate
                {
                    ItinID ="default",
                    ItineraryName = "Default (Eticket Only)"
                },
                new ItineraryTempate
                {
                    ItinID = "default_v2",
                    ItineraryName = "Default (ETicket Only Table)"
                },
                new ItineraryTempate
                {
                    ItinID = "standard",
                    ItineraryName = "Standard Version"
                },
                 new ItineraryTempate
                {
                    ItinID = "standard_table",
                    ItineraryName = "Standard Version (table)"
                },
                 new ItineraryTempate
                {
                    ItinID = "standard_v2",
                    ItineraryName = "Standard Version 2"
                },
                new ItineraryTempate
                {
                    ItinID = "detailed",
                    ItineraryName = "Detailed"
                }
            };

            (sender as ComboBox).ItemsSource = etktTempateList;

            ComboBox dt = sender as ComboBox;

            if (savedEticketOptions != null)
            {
                selecteditionID = savedEticketOptions.SelectedTemplate;
                // The saved ID must be one of the six ItinIDs in this list; otherwise First throws
                // before a selection is made.
                selectedIndex = etktTempateList.IndexOf(etktTempateList.Where(it => it.ItinID == selecteditionID).First());
            }
            
            // Raises SelectionChanged, which stores the ItinID in SelectedEtktTemplate.
            dt.SelectedItem = etktTempateList[selectedIndex];
        }

        /// <summary>
        /// Stores the e-ticket output format TypeID in SelectedEtktDocumentType.
        /// </summary>
        private void CmbTktDocFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboSender = sender as ComboBox;

            if (comboSender.SelectedItem != null)
            {
                sEtktDocumentType = (DocumentType)comboSender.SelectedItem;
                zenvovexSettingsVM.SelectedEtktDocumentType = sEtktDocumentType.TypeID;
            }
        }

        /// <summary>
        /// Same two formats as the itinerary format box, read from the e-ticket options instead.
        /// </summary>
        private void CmbTktDocFormat_Loaded(object sender, RoutedEventArgs e)
        {
            //Default fallback values for when there are no saved settings
            string selectedTypeID = "pdf";
            // Index 1 selects pdf when no e-ticket options were saved.
            int selectedIndex = 1;

            ObservableCollection<DocumentType> DocumentTypes = new ObservableCollection<DocumentType>
            {
                new DocumentType
                {
                    TypeID = "docx",
                    TypeName = "Word Document"
                },
                new DocumentType
                {
                    TypeID = "pdf",
                    TypeName = "PDF Document"
                }
            };

            (sender as ComboBox).ItemsSource = DocumentTypes;

            ComboBox cmb = sender as ComboBox;

            if (savedEticketOptions != null)
            {
                selectedTypeID = savedEticketOptions.SDocumentType;
                // docx gives 0 and pdf gives 1; any other saved TypeID makes First throw.
                selectedIndex = DocumentTypes.IndexOf(DocumentTypes.Where(it => it.TypeID == selectedTypeID).First());
            }

            cmb.SelectedItem = DocumentTypes[selectedIndex];
        }

        /// <summary>
        /// Event handler for the Save Settings button click
        /// Saves the selected setting input values as a JSON string in the zenvovexsettings.json
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            // Looked up before saving so the hosting window can be closed after a success.
            // GetWindow returns null when the view sits in no Window, and the close step is then
            // skipped.
            var optionWindow = Window.GetWindow(((DependencyObject)sender));

            RootZenvovexSettings rootZenvovexSettings = new RootZenvovexSettings();

            ItineraryOptions itineraryOptions = new ItineraryOptions();
            // The view model builds each option object from the values the handlers stored in it;
            // the object created on the line above is replaced here.
            itineraryOptions = zenvovexSettingsVM.GetItineraryOptions();

            EticketOptions eticketOptions = new EticketOptions();
            eticketOptions = zenvovexSettingsVM.GetEticketOptions();


            // Both parts go into one root object, so every save rewrites the itinerary and
            // e-ticket options together.
            rootZenvovexSettings.ItineraryOptions = itineraryOptions;
            rootZenvovexSettings.EticketOptions = eticketOptions;

            // Serialized through Utils and kept in the static jsonString field.
            jsonString = util.SerializeJsonObject(rootZenvovexSettings);

            // On failure, SaveSettings has already shown the error and nothing else happens, so
            // the window stays open for another try.
            if (SaveSettings(savedSettingsPath, jsonString) == true)
            {
                Helper.ShowPopup("Settings successfully saved", 10);

                if (optionWindow != null)
                {
                    optionWindow.Close();
                }
            }
        }

        /// <summary>
        /// Saves the send mode and mailbox settings to emailsettings.json, validating the sender
        /// address first when the IMAP server mode is chosen.
        /// </summary>
        private void BtnSaveEmailSettings_Click(object sender, RoutedEventArgs e)
        {
            // Kept so the hosting window can be closed after a successful write.
            var optionWindow = Window.GetWindow((DependencyObject)sender);

            // One of the three send modes must be checked. Otherwise only a popup is shown and
            // nothing is written.
            if (RadioIMAPServer.IsChecked == true || RadioMailclient.IsChecked == true || RadioSystememail.IsChecked == true)
            {
                // Each branch sets SmtpEnabled, MailclientEnabled and SystemGenerated so that
                // exactly one is true, whatever the separate radio Click handlers left in the view
                // model.
                if (RadioIMAPServer.IsChecked == true)
                {
                    this.zenvovexSettingsVM.SmtpEnabled = true;
                    this.zenvovexSettingsVM.MailclientEnabled = false;
                    this.zenvovexSettingsVM.SystemGenerated = false;


                    // All the mailbox fields are copied only when a sender email is present and
                    // valid. With no sender email, saving still continues, so the file is written
                    // with the view model's earlier mailbox values.
                    if (!string.IsNullOrEmpty(tbxSenderEmail.Text))
                    {
                        // An invalid address shows a message box and stops the save, so the window
                        // stays open with the edits.
                        if (util.IsValidEmail(tbxSenderEmail.Text))
                        {
                            // Every mailbox field is copied from its control, blanks included, so
                            // a cleared server or user name replaces the loaded value.
                            this.zenvovexSettingsVM.EmailName = tbxSenderFullname.Text;
                            this.zenvovexSettingsVM.EmailEmailAddress = tbxSenderEmail.Text;
                            this.zenvovexSettingsVM.EmailImapUserName = tbxImapusername.Text;
                            // The plain password from the PasswordBox is wrapped in a SecureString
                            // and encrypted with EncryptConfigs, so the view model and the file
                            // hold only the encrypted form. The password Loaded handlers reverse
                            // this with DecryptString.
                            this.zenvovexSettingsVM.EmailImapPassword = EncryptConfigs.EncryptString(EncryptConfigs.ToSecureString(pwdBoxIMAPPassword.Password));
                            this.zenvovexSettingsVM.EmailSmtpUserName = tbxSMTPUsername.Text;
                            this.zenvovexSettingsVM.EmailSmtpPassword = EncryptConfigs.EncryptString(EncryptConfigs.ToSecureString(pwdBoxSmtpPassword.Password));

                            // These are the values kept when a port box is empty: 993 for IMAP and
                            // 587 for SMTP.
                            int imapPort = 993;
                            int smtpPort = 587;

                            if (!string.IsNullOrEmpty(tbxImapPort.Text))
                            {
                                // The return value is ignored. After a failed parse, imapPort is
                                // 0, not 993.
                                Int32.TryParse(tbxImapPort.Text, out imapPort);
                            }

                            // Same rule for SMTP: an empty box keeps 587, while text that does not
                            // parse, such as 99999999999, which overflows Int32, leaves 0.
                            if (!string.IsNullOrEmpty(tbxSmtpPort.Text))
                            {
                                Int32.TryParse(tbxSmtpPort.Text, out smtpPort);
                            }

                            // A stored 0 is shown as the default port by TbxImapPort_Loaded and
                            // TbxSmtpPort_Loaded the next time the view loads.
                            this.zenvovexSettingsVM.EmailImapPort = imapPort;
                            this.zenvovexSettingsVM.EmailSmtpPort = smtpPort;

                            // Both combo boxes have a selected item once their Loaded handlers
                            // have run, and SelectionChanged has already put these keys in the
                            // view model; here they are stored again from the current selection.
                            EncryptionOption imapEncryptionOption = (EncryptionOption)CmbImapEncryption.SelectedItem;
                            EncryptionOption smtpEncryptionOption = (EncryptionOption)CmbSmtpEncryption.SelectedItem;


                            zenvovexSettingsVM.ImapEncryption = imapEncryptionOption.Encryption;
                            zenvovexSettingsVM.SmtpEncryption = smtpEncryptionOption.Encryption;

                            // Server names are stored exactly as typed; only the test handlers
                            // trim them before connecting.
                            zenvovexSettingsVM.EmailImapServer = tbxImapServer.Text;
                            zenvovexSettingsVM.EmailSmtpServer = tbxSmtpServer.Text;
                        }
                        else
                        {
                            // Returns before anything is written, so neither the file nor the
                            // static fields change; the mode flags set above stay in the view
                            // model.
                            Helper.ShowMessageBox("Email address is not valid");
                            return;
                        }
                    }
                }
                else if (RadioMailclient.IsChecked == true)
                {
                    // Mail-client mode leaves the mailbox values in the view model untouched, and
                    // they are still written to the file below.
                    this.zenvovexSettingsVM.SmtpEnabled = false;
                    this.zenvovexSettingsVM.MailclientEnabled = true;
                    this.zenvovexSettingsVM.SystemGenerated = false;
                }
                else if(RadioSystememail.IsChecked == true)
                {
                    // System-generated mode also keeps the earlier mailbox values; only the three
                    // mode flags change.
                    this.zenvovexSettingsVM.SmtpEnabled = false;
                    this.zenvovexSettingsVM.MailclientEnabled = false;
                    this.zenvovexSettingsVM.SystemGenerated = true;
                }                

                // Both the static field and this instance's emailSettings get the new mailbox; the
                // static copy is what the next constructed view starts with.
                mailboxProperties = zenvovexSettingsVM.GetMailBoxProperties();
                this.emailSettings.MailBox = mailboxProperties;

                emailActionOptions = zenvovexSettingsVM.GetEmailActionOptions();
                this.emailSettings.EmailActionOptions = emailActionOptions;

                // The view model gets the same object that is serialized, and gets it before the
                // write, so it holds the new settings even if the write then fails.
                zenvovexSettingsVM.EmailSettings = emailSettings;

                // The JSON holds the MailBox and EmailActionOptions assigned just above.
                String emailJsonString = util.SerializeJsonObject(this.emailSettings);

                // The window closes only after a successful write; a failed write shows its error
                // from SaveSettings and leaves the window open.
                if (SaveSettings(savedEmailSettingsPath, emailJsonString) == true)
                {
                    Helper.ShowPopup("Settings successfully saved", 10);

                    if (optionWindow != null)
                    {
                        optionWindow.Close();
                    }
                }
            }
            else
            {
                // Shown when no radio button is checked; the view model and the file stay as they
                // were.
                Helper.ShowPopup("At least one option needs to be selected",10);
            }
        }

        /// <summary>
        /// Every checkbox Click handler here mirrors its box into one view-model flag. IsChecked is
        /// nullable, and the == true test maps both false and null to false.
        /// </summary>
        private void ChkShowBookingClass_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowBookingClass = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowBookingClass = false;
            }
        }

        /// <summary>
        /// Every checkbox Loaded handler follows one rule. Saved values are strings parsed with
        /// Boolean.TryParse, which accepts True or false in any letter case and yields false for
        /// null or any other text, such as yes. The result also goes to the view model, so saving
        /// without a click keeps the state that is shown.
        /// </summary>
        private void ChkShowBookingClass_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (saveditineraryOptions != null)
            {
                // An unparseable string leaves ckStatus false, because TryParse always assigns its
                // out value.
                Boolean.TryParse(saveditineraryOptions.ShowBookingClass, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowBookingClass = ckStatus;
            chk.IsChecked = ckStatus;
        }
        /// <summary>
        /// Mirrors the itinerary remarks checkbox into ShowItineraryRemarks.
        /// </summary>
        private void ChkShowItineraryRemarks_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowItineraryRemarks = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowItineraryRemarks = false;
            }
        }
        /// <summary>
        /// Reads ShowItineraryRemarks from the itinerary options; the e-ticket tab reads the
        /// property of the same name from the e-ticket options.
        /// </summary>
        private void ChkShowItineraryRemarks_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (saveditineraryOptions != null)
            {
                Boolean.TryParse(saveditineraryOptions.ShowItineraryRemarks, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowItineraryRemarks = ckStatus;
            chk.IsChecked = ckStatus;
        }
        /// <summary>
        /// Mirrors the itinerary 24-hour time checkbox into Show24hrsFormat.
        /// </summary>
        private void Chk24hrsTimeFormat_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.Show24hrsFormat = true;
            }
            else
            {
                this.zenvovexSettingsVM.Show24hrsFormat = false;
            }
        }
        /// <summary>
        /// Unchecked by default; a saved "True" checks it.
        /// </summary>
        private void Chk24hrsTimeFormat_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (saveditineraryOptions != null)
            {
                Boolean.TryParse(saveditineraryOptions.Show24hrsFormat, out ckStatus);
            }
            this.zenvovexSettingsVM.Show24hrsFormat = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Mirrors the separate-itinerary checkbox into SeparateItinerary.
        /// </summary>
        private void ChkSeparateItn_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.SeparateItinerary = true;
            }
            else
            {
                this.zenvovexSettingsVM.SeparateItinerary = false;
            }
        }

        /// <summary>
        /// Unchecked when no itinerary options were saved or the saved text is not a boolean.
        /// </summary>
        private void ChkSeparateItn_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (saveditineraryOptions != null)
            {
                Boolean.TryParse(saveditineraryOptions.SeparateItinerary, out ckStatus);
            }
            this.zenvovexSettingsVM.SeparateItinerary = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Checking this clears ShowConsultantInFooter in the view model, and
        /// ChkShowConsultantInFooter_Click does the reverse, so clicks never leave both placements
        /// set there. Unchecking clears only this flag. The other checkbox's IsChecked is not
        /// changed here.
        /// </summary>
        private void ChkShowConsultant_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowConsultant = true;
                this.zenvovexSettingsVM.ShowConsultantInFooter = false;
            }
            else
            {
                this.zenvovexSettingsVM.ShowConsultant = false;
            }
        }

        /// <summary>
        /// Loaded without regard to ShowConsultantInFooter, so if both saved strings are true, both
        /// boxes and both flags start true.
        /// </summary>
        private void ChkShowConsultant_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (saveditineraryOptions != null)
            {
                Boolean.TryParse(saveditineraryOptions.ShowConsultant, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowConsultant = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Mirrors the itinerary weather checkbox into ShowWeatherInfo.
        /// </summary>
        private void ChkShowWeatherInfo_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowWeatherInfo = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowWeatherInfo = false;
            }
        }

        /// <summary>
        /// Reads the itinerary ShowWeatherInfo string; the e-ticket weather box has its own handler
        /// and property.
        /// </summary>
        private void ChkShowWeatherInfo_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (saveditineraryOptions != null)
            {
                Boolean.TryParse(saveditineraryOptions.ShowWeatherInfo, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowWeatherInfo = ckStatus;
            chk.IsChecked = ckStatus;
        }


        /// <summary>
        /// The e-ticket remarks flag has its own view-model property, ShowEtktItineraryRemarks,
        /// separate from the itinerary one.
        /// </summary>
        private void ChkShowEtktItineratyRemarks_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowEtktItineraryRemarks = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowEtktItineraryRemarks = false;
            }
        }
        /// <summary>
        /// Reads ShowItineraryRemarks from the e-ticket options, not from the itinerary options.
        /// </summary>
        private void ChkShowEtktItineratyRemarks_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowItineraryRemarks, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowEtktItineraryRemarks = ckStatus;
            chk.IsChecked = ckStatus;
        }

        //Show Fare
        private void ChkShowfare_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowFare = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowFare = false;
            }
        }
        /// <summary>
        /// Parses the saved e-ticket ShowFare string; a missing or non-boolean value leaves the
        /// fare box unchecked.
        /// </summary>
        private void ChkShowfare_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowFare, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowFare = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Mirrors the service charge checkbox into ShowServiceCharge.
        /// </summary>
        private void ChkShowServiceCharge_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowServiceCharge = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowServiceCharge = false;
            }
        }
        /// <summary>
        /// Reads ShowServiceCharge from the e-ticket options.
        /// </summary>
        private void ChkShowServiceCharge_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowServiceCharge, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowServiceCharge = ckStatus;
            chk.IsChecked = ckStatus;
        }
        //END Fare

        private void ChkEtkShowWeatherInfo_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowEtkWeatherInfo = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowEtkWeatherInfo = false;
            }
        }

        /// <summary>
        /// Reads the e-ticket ShowWeatherInfo into ShowEtkWeatherInfo; the itinerary tab maps the
        /// same saved name to ShowWeatherInfo.
        /// </summary>
        private void ChkEtkShowWeatherInfo_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowWeatherInfo, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowEtkWeatherInfo = ckStatus;
            chk.IsChecked = ckStatus;
        }


        /// <summary>
        /// Mirrors the fare construction checkbox into ShowFareConstruction.
        /// </summary>
        private void ChkShowFareConstruction_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowFareConstruction = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowFareConstruction = false;
            }
        }
        /// <summary>
        /// Reads ShowFareConstruction from the e-ticket options.
        /// </summary>
        private void ChkShowFareConstruction_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowFareConstruction, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowFareConstruction = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// E-ticket version of the consultant pair: checking clears ShowEtkConsultantInFooter in
        /// the view model, and unchecking clears only ShowEtkConsultant.
        /// </summary>
        private void ChkEtkShowConsultant_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowEtkConsultant = true;
                this.zenvovexSettingsVM.ShowEtkConsultantInFooter = false;
            }
            else
            {
                this.zenvovexSettingsVM.ShowEtkConsultant = false;
            }
        }

        /// <summary>
        /// Loaded without regard to the e-ticket footer flag, so both can start true.
        /// </summary>
        private void ChkEtkShowConsultant_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowConsultant, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowEtkConsultant = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Mirrors the e-ticket 24-hour checkbox into ShowEtk24hrsFormat.
        /// </summary>
        private void ChkEtk24hrsTimeFormat_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowEtk24hrsFormat = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowEtk24hrsFormat = false;
            }
        }
        /// <summary>
        /// Reads Show24hrsFormat from the e-ticket options into ShowEtk24hrsFormat.
        /// </summary>
        private void ChkEtk24hrsTimeFormat_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.Show24hrsFormat, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowEtk24hrsFormat = ckStatus;
            chk.IsChecked = ckStatus;
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Sets only MailclientEnabled; BtnSaveEmailSettings_Click makes the three mode flags
        /// consistent when saving.
        /// </summary>
        private void RadioMailclient_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton).IsChecked == true)
            {
                this.zenvovexSettingsVM.MailclientEnabled = true;
            }
            else
            {
                this.zenvovexSettingsVM.MailclientEnabled = false;
            }
        }


        /// <summary>
        /// Unlike the checkbox handlers, this writes the view model only when saved options exist.
        /// With none, the button is unchecked and the view model keeps its own MailclientEnabled
        /// value.
        /// </summary>
        private void RadioMailclient_Loaded(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = ((sender as RadioButton));

            bool radStatus = false;

            if (savedEmailActionOptions != null)
            {
                radStatus = savedEmailActionOptions.MailclientEnabled;

                this.zenvovexSettingsVM.MailclientEnabled = radStatus;
            }

            rdBtn.IsChecked = radStatus;
        }

        /// <summary>
        /// Sets only SystemGenerated; the other mode flags are settled on save.
        /// </summary>
        private void RadioSystememail_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton).IsChecked == true)
            {
                this.zenvovexSettingsVM.SystemGenerated = true;
            }
            else
            {
                this.zenvovexSettingsVM.SystemGenerated = false;
            }
        }

        /// <summary>
        /// Same rule as the mail-client radio: the view model changes only when saved options
        /// exist.
        /// </summary>
        private void RadioSystememail_Loaded(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = ((sender as RadioButton));

            bool radStatus = false;

            if(savedEmailActionOptions != null)
            {
                 radStatus = savedEmailActionOptions.SystemGenerated;

                 this.zenvovexSettingsVM.SystemGenerated = radStatus;
            }
           

            rdBtn.IsChecked = radStatus;
        }

        /// <summary>
        /// Sets only SmtpEnabled; RadioIMAPServer_CheckedChanged is the handler that enables or
        /// disables the server fields.
        /// </summary>
        private void RadioIMAPServer_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton).IsChecked == true)
            {
                this.zenvovexSettingsVM.SmtpEnabled = true;
            }
            else
            {
                this.zenvovexSettingsVM.SmtpEnabled = false;
            }
        }
        /// <summary>
        /// Enables the sender, IMAP, SMTP, draft-only and test controls together when this radio is
        /// checked, and disables the same set otherwise, so the server fields can be edited only in
        /// IMAP server mode.
        /// </summary>
        private void RadioIMAPServer_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton).IsChecked == true)
            {
                
                tbxSenderFullname.IsEnabled = true;
                tbxSenderEmail.IsEnabled = true;
                tbxImapusername.IsEnabled = true;

                pwdBoxIMAPPassword.IsEnabled = true;
                tbxImapPort.IsEnabled = true;
                CmbImapEncryption.IsEnabled = true;
                BtnTestIMAP.IsEnabled = true;

                tbxSMTPUsername.IsEnabled = true;
                pwdBoxSmtpPassword.IsEnabled = true;
                tbxSmtpPort.IsEnabled = true;
                CmbSmtpEncryption.IsEnabled = true;
                BtnTestSMTP.IsEnabled = true;

                chkDraftOnly.IsEnabled = true;
                tbxImapServer.IsEnabled = true;
                tbxSmtpServer.IsEnabled = true;
            }
            else
            {
                tbxSenderFullname.IsEnabled = false;
                tbxSenderEmail.IsEnabled = false;
                tbxImapusername.IsEnabled = false;

                pwdBoxIMAPPassword.IsEnabled = false;
                tbxImapPort.IsEnabled = false;
                CmbImapEncryption.IsEnabled = false;
                BtnTestIMAP.IsEnabled = false;

                tbxSMTPUsername.IsEnabled = false;
                pwdBoxSmtpPassword.IsEnabled = false;
                tbxSmtpPort.IsEnabled = false;
                CmbSmtpEncryption.IsEnabled = false;
                BtnTestSMTP.IsEnabled = false;
                chkDraftOnly.IsEnabled = false;

                tbxImapServer.IsEnabled = false;
                tbxSmtpServer.IsEnabled = false;
            }
        }


        /// <summary>
        /// Restores the IMAP mode from the saved options, and writes SmtpEnabled to the view model
        /// only when they exist.
        /// </summary>
        private void RadioIMAPServer_Loaded(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = ((sender as RadioButton));

            bool radStatus = false;

            if (savedEmailActionOptions != null)
            {
                radStatus = savedEmailActionOptions.SmtpEnabled;

                this.zenvovexSettingsVM.SmtpEnabled = radStatus;
            }

            rdBtn.IsChecked = radStatus;

            // When IMAP mode is not the saved mode, or nothing was saved, the server controls are
            // disabled here directly, so they start disabled without waiting for a checked-state
            // event.
            if(radStatus == false)
            {
                tbxSenderFullname.IsEnabled = false;
                tbxSenderEmail.IsEnabled = false;
                tbxImapusername.IsEnabled = false;

                pwdBoxIMAPPassword.IsEnabled = false;
                tbxImapPort.IsEnabled = false;
                CmbImapEncryption.IsEnabled = false;
                BtnTestIMAP.IsEnabled = false;

                tbxSMTPUsername.IsEnabled = false;
                pwdBoxSmtpPassword.IsEnabled = false;
                tbxSmtpPort.IsEnabled = false;
                CmbSmtpEncryption.IsEnabled = false;
                BtnTestSMTP.IsEnabled = false;
                chkDraftOnly.IsEnabled = false;

                tbxImapServer.IsEnabled = false;
                tbxSmtpServer.IsEnabled = false;
            }
        }

        /// <summary>
        /// Reads ShowBookingClass from the e-ticket options into ShowEtktBookingClass.
        /// </summary>
        private void ChkShowEtkBookingClass_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowBookingClass, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowEtktBookingClass = ckStatus;
            chk.IsChecked = ckStatus;
        }
        /// <summary>
        /// Mirrors the e-ticket booking class checkbox into ShowEtktBookingClass.
        /// </summary>
        private void ChkEtkShowBookingClass_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowEtktBookingClass = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowEtktBookingClass = false;
            }
        }

        /// <summary>
        /// Mirrors the draft-only checkbox into DraftsOnly.
        /// </summary>
        private void ChkDraftOnly_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.DraftsOnly = true;
            }
            else
            {
                this.zenvovexSettingsVM.DraftsOnly = false;
            }
        }

        /// <summary>
        /// The text box Loaded handlers copy a saved value into both the control and the view model
        /// only when it is non-empty. Otherwise the control keeps its XAML text and the view model
        /// its own value.
        /// </summary>
        private void TbxSenderFullname_Loaded(object sender, RoutedEventArgs e)
        {
            

            if (savedMailboxProperties != null)
            {
                if (!string.IsNullOrEmpty(savedMailboxProperties.Name))
                {
                    tbxSenderFullname.Text = savedMailboxProperties.Name;
                    this.zenvovexSettingsVM.EmailName = savedMailboxProperties.Name;
                }
            }
        }

        /// <summary>
        /// Only a saved address that passes IsValidEmail is restored. An invalid one leaves the box
        /// and the view model as they were, so a later IMAP-mode save needs a new address.
        /// </summary>
        private void TbxSenderEmail_Loaded(object sender, RoutedEventArgs e)
        {
            
            if (savedMailboxProperties != null)
            {
                if (!string.IsNullOrEmpty(savedMailboxProperties.EmailAddress) && util.IsValidEmail(savedMailboxProperties.EmailAddress))
                {
                    tbxSenderEmail.Text = savedMailboxProperties.EmailAddress;
                    this.zenvovexSettingsVM.EmailEmailAddress = savedMailboxProperties.EmailAddress;
                }
            }
        }

        /// <summary>
        /// Restores the IMAP host name exactly as it was saved.
        /// </summary>
        private void TbxImapServer_Loaded(object sender, RoutedEventArgs e)
        {

            if (savedMailboxProperties != null)
            {
                if (!string.IsNullOrEmpty(savedMailboxProperties.ImapServer))
                {
                    tbxImapServer.Text = savedMailboxProperties.ImapServer;
                    this.zenvovexSettingsVM.EmailImapServer = savedMailboxProperties.ImapServer;
                }
            }
        }

        /// <summary>
        /// Restores the IMAP login name when one was saved.
        /// </summary>
        private void TbxImapusername_Loaded(object sender, RoutedEventArgs e)
        {

            if (savedMailboxProperties != null)
            {
                if (!string.IsNullOrEmpty(savedMailboxProperties.ImapUserName))
                {
                    tbxImapusername.Text = savedMailboxProperties.ImapUserName;
                    this.zenvovexSettingsVM.EmailImapUserName = savedMailboxProperties.ImapUserName;
                }
            }
        }
        /// <summary>
        /// The saved password is in its encrypted form.
        /// </summary>
        private void PwdBoxIMAPPassword_Loaded(object sender, RoutedEventArgs e)
        {
            if (savedMailboxProperties != null)
            {
                if (!(string.IsNullOrEmpty(savedMailboxProperties.ImapPassword)))
                {
                    // DecryptString returns a SecureString, and ToInsecureString turns it into
                    // plain text because PasswordBox.Password takes a string.
                    SecureString secureString = Zenvovex.Common.EncryptConfigs.DecryptString(savedMailboxProperties.ImapPassword);
                    this.pwdBoxIMAPPassword.Password = EncryptConfigs.ToInsecureString(secureString);
                    // The view model keeps the encrypted string, the same form
                    // BtnSaveEmailSettings_Click stores, so a save that does not reach the
                    // password step writes it back unchanged.
                    this.zenvovexSettingsVM.EmailImapPassword = savedMailboxProperties.ImapPassword;
                }
            }
        }

        /// <summary>
        /// Cancels any piece of typed text that contains a non-digit: [^0-9]+ matches a, - or a
        /// space, and setting Handled stops the text from being inserted, while 5 passes. Only each
        /// new input is checked, not the whole box, and the length is not limited.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // One or more characters outside 0-9 makes IsMatch true.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Shows the saved IMAP port; with no saved mailbox, the box keeps its XAML text and the
        /// view model is not written.
        /// </summary>
        private void TbxImapPort_Loaded(object sender, RoutedEventArgs e)
        {
            int defaultImapPort = 993;

            if (savedMailboxProperties != null)
            {
                // A stored 0, as left when an unparseable port was saved, is shown as 993 and
                // stored as 993 in the view model.
                if (savedMailboxProperties.ImapPort.Equals(0))
                {
                    tbxImapPort.Text = defaultImapPort.ToString();
                    this.zenvovexSettingsVM.EmailImapPort = defaultImapPort;
                }
                else
                {
                    tbxImapPort.Text = savedMailboxProperties.ImapPort.ToString();
                    this.zenvovexSettingsVM.EmailImapPort = savedMailboxProperties.ImapPort;
                }
            }
        }

        /// <summary>
        /// Restores the SMTP host name exactly as it was saved.
        /// </summary>
        private void TbxSmtpServer_Loaded(object sender, RoutedEventArgs e)
        {

            if (savedMailboxProperties != null)
            {
                if (!string.IsNullOrEmpty(savedMailboxProperties.SmtpServer))
                {
                    tbxSmtpServer.Text = savedMailboxProperties.SmtpServer;
                    this.zenvovexSettingsVM.EmailSmtpServer = savedMailboxProperties.SmtpServer;
                }
            }
        }

        /// <summary>
        /// Restores the SMTP login name when one was saved.
        /// </summary>
        private void TbxSMTPUsername_Loaded(object sender, RoutedEventArgs e)
        {

            if (savedMailboxProperties != null)
            {
                if (!string.IsNullOrEmpty(savedMailboxProperties.SmtpUserName))
                {
                    tbxSMTPUsername.Text = savedMailboxProperties.SmtpUserName;
                    this.zenvovexSettingsVM.EmailSmtpUserName = savedMailboxProperties.SmtpUserName;
                }
            }
        }

        /// <summary>
        /// Same decryption as the IMAP password: plain text goes into the PasswordBox, and the
        /// encrypted string goes into EmailSmtpPassword.
        /// </summary>
        private void PwdBoxSmtpPassword_Loaded(object sender, RoutedEventArgs e)
        {
            if (savedMailboxProperties != null)
            {
                if (!(string.IsNullOrEmpty(savedMailboxProperties.SmtpPassword)))
                {
                    SecureString secureString = Zenvovex.Common.EncryptConfigs.DecryptString(savedMailboxProperties.SmtpPassword);
                    this.pwdBoxSmtpPassword.Password = EncryptConfigs.ToInsecureString(secureString);
                    this.zenvovexSettingsVM.EmailSmtpPassword = savedMailboxProperties.SmtpPassword;
                }
            }
        }

        /// <summary>
        /// Same as the IMAP port, except that a stored 0 shows 587.
        /// </summary>
        private void TbxSmtpPort_Loaded(object sender, RoutedEventArgs e)
        {
            int defaultSmtpPort = 587;

            if (savedMailboxProperties != null)
            {
                if (savedMailboxProperties.SmtpPort.Equals(0))
                {
                    tbxSmtpPort.Text = defaultSmtpPort.ToString();
                    this.zenvovexSettingsVM.EmailSmtpPort = defaultSmtpPort;
                }
                else
                {
                    tbxSmtpPort.Text = savedMailboxProperties.SmtpPort.ToString();
                    this.zenvovexSettingsVM.EmailSmtpPort = savedMailboxProperties.SmtpPort;
                }
            }
        }

        /// <summary>
        /// Draft-only starts checked when nothing is saved, but DraftsOnly in the view model is
        /// written only when a saved mailbox exists.
        /// </summary>
        private void ChkDraftOnly_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = true;
            if (savedMailboxProperties != null)
            {
                ckStatus = savedMailboxProperties.DraftsOnly;
                this.zenvovexSettingsVM.DraftsOnly = ckStatus;
            }
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Tests the values now in the controls, not the saved ones, using the plain password from
        /// the PasswordBox. It is async void as an event handler, and after each await it resumes
        /// on the UI thread, so the message boxes are shown directly.
        /// </summary>
        private async void BtnTestIMAP_Click(object sender, RoutedEventArgs e)
        {
            SecureSocketOptions options = SecureSocketOptions.Auto;

            // Trimmed so spaces around the host name do not become part of the name that is looked
            // up.
            String imapServer = tbxImapServer.Text.Trim();
            String imapPasswd = this.pwdBoxIMAPPassword.Password;
            String imapUsername = tbxImapusername.Text;
            // An empty port box uses 993; text that fails to parse leaves 0.
            int imapPort = 993;

            if (!string.IsNullOrEmpty(tbxImapPort.Text))
            {
                Int32.TryParse(tbxImapPort.Text, out imapPort);
            }

            // A new client is created for each click and disposed by the using block on every
            // exit, including the early returns after a failed connect or login.
            using (ImapClient imapClient = new ImapClient())
            {
                // MailKit's Timeout is in milliseconds, so each network operation waits at most 5
                // seconds.
                imapClient.Timeout = 5000;

                NetworkCredential credentials = new NetworkCredential(imapUsername, imapPasswd);

                EncryptionOption imapEncryptionOption = (EncryptionOption)CmbImapEncryption.SelectedItem;

                // Maps the stored Encryption key to MailKit's SecureSocketOptions. Any other key,
                // Auto included, gives Auto, which lets MailKit choose by port, for example SSL
                // straight away on 993.
                if (imapEncryptionOption.Encryption == "SslOnConnect")
                {
                    options = SecureSocketOptions.SslOnConnect;
                }
                else if (imapEncryptionOption.Encryption == "None")
                {
                    options = SecureSocketOptions.None;
                }
                else if (imapEncryptionOption.Encryption == "StartTls")
                {
                    options = SecureSocketOptions.StartTls;
                }
                else
                {
                    options = SecureSocketOptions.Auto;
                }

                try
                {
                    // A failed connect, such as an unknown host or a timeout, shows its message
                    // and returns without trying to log in.
                    await imapClient.ConnectAsync(imapServer, imapPort, options);
                }
                catch (Exception ex)
                {
                    Helper.ShowMessageBox(String.Format("Error trying to connect: {0}", ex.Message));
                    return;
                }

                try
                {
                    // Logs in with the user name and password strings as entered.
                    await imapClient.AuthenticateAsync(imapUsername, imapPasswd);
                }
                catch (AuthenticationException)
                {
                    Helper.ShowMessageBox("Invalid user name or password.");
                    return;
                }
                catch (MailKit.ProtocolException ex)
                {
                    Helper.ShowMessageBox(String.Format("Protocol error while trying to connect: {0}", ex.Message));
                    return;
                }
                catch (Exception ex)
                {
                    Helper.ShowMessageBox(String.Format("Error authenticating: {0}", ex.Message));
                    return;
                }

                // Success is reported only when the client confirms it is authenticated.
                if (imapClient.IsAuthenticated)
                {
                    Helper.ShowMessageBox("Login Successful ...");
                }

                // DisconnectAsync(true) sends a logout before closing; it runs only on the success
                // path.
                await imapClient.DisconnectAsync(true);
            }
        }

        /// <summary>
        /// Mirrors the IMAP test with an SmtpClient.
        /// </summary>
        private async void BtnTestSMTP_Click(object sender, RoutedEventArgs e)
        {
            SecureSocketOptions options = SecureSocketOptions.Auto;

            String smtpServer = tbxSmtpServer.Text.Trim();
            String smtpPasswd = this.pwdBoxSmtpPassword.Password;
            String smtpUsername = tbxSMTPUsername.Text;
            // An empty box uses 587; text that fails to parse leaves 0.
            int smtpPort = 587;

            if (!string.IsNullOrEmpty(tbxSmtpPort.Text))
            {
                Int32.TryParse(tbxSmtpPort.Text, out smtpPort);
            }

            // Disposed by the using block on every exit, as in the IMAP test.
            using (SmtpClient smtpClient = new SmtpClient())
            {
                smtpClient.Timeout = 5000;

                NetworkCredential credentials = new NetworkCredential(smtpUsername, smtpPasswd);

                EncryptionOption smtpEncryptionOption = (EncryptionOption)CmbSmtpEncryption.SelectedItem;

                // Same mapping as the IMAP test; with Auto on port 587, MailKit uses STARTTLS when
                // the server offers it.
                if (smtpEncryptionOption.Encryption == "SslOnConnect")
                {
                    options = SecureSocketOptions.SslOnConnect;
                }
                else if (smtpEncryptionOption.Encryption == "None")
                {
                    options = SecureSocketOptions.None;
                }
                else if (smtpEncryptionOption.Encryption == "StartTls")
                {
                    options = SecureSocketOptions.StartTls;
                }
                else
                {
                    options = SecureSocketOptions.Auto;
                }

                try
                {
                    // SMTP command and protocol errors get their own messages; any other failure,
                    // such as a socket, timeout, TLS or port error, returns early with its message.
                    await smtpClient.ConnectAsync(smtpServer, smtpPort, options);
                }
                catch (MailKit.Net.Smtp.SmtpCommandException ex)
                {
                    // StatusCode is the SMTP reply code the server returned for the rejected
                    // command.
                    Helper.ShowMessageBox(String.Format("StatusCode: {0}, Error trying to connect: {1}", ex.StatusCode, ex.Message));
                    return;
                }
                catch (MailKit.Net.Smtp.SmtpProtocolException ex)
                {
                    Helper.ShowMessageBox(String.Format("Protocol error while trying to connect: {0}", ex.Message));
                    return;
                }
                catch (Exception ex)
                {
                    Helper.ShowMessageBox(String.Format("Error trying to connect: {0}", ex.Message));
                    return;
                }

                try
                {
                    // Unlike the IMAP test, the success check sits inside the try, right after
                    // authentication.
                    await smtpClient.AuthenticateAsync(smtpUsername, smtpPasswd);

                    if (smtpClient.IsAuthenticated)
                    {
                        Helper.ShowMessageBox("Login Successful ...");
                    }
                }
                catch (AuthenticationException)
                {
                    Helper.ShowMessageBox("Invalid user name or password.");
                    return;
                }
                catch (MailKit.Net.Smtp.SmtpCommandException ex)
                {
                    Helper.ShowMessageBox(String.Format("StatusCode: {0}, Error trying to connect: {1}", ex.StatusCode, ex.Message));
                    return;
                }
                catch (MailKit.Net.Smtp.SmtpProtocolException ex)
                {
                    Helper.ShowMessageBox(String.Format("Protocol error while trying to connect: {0}", ex.Message));
                    return;
                }

                // DisconnectAsync(true) sends QUIT before closing, and is reached only after a
                // successful login.
                await smtpClient.DisconnectAsync(true);
            }
        }

        //Encryption options
        private void CmbImapEncryption_Loaded(object sender, RoutedEventArgs e)
        {
            //Default fallback values for when there are no saved settings
            string selectedEncryption = "Auto";
            // Index 1 is Auto in the four-entry list below.
            int selectedIndex = 1;

            // Encryption holds the key that is saved and mapped in the test handlers;
            // EncryptionType is the display text, so SslOnConnect shows as SSL.
            imapEncryptionList = new ObservableCollection<EncryptionOption>
            {
                new EncryptionOption
                {
                    Encryption = "None",
                    EncryptionType = "None"
                },
                new EncryptionOption
                {
                    Encryption = "Auto",
                    EncryptionType = "Auto"
                },
                new EncryptionOption
                {
                    Encryption = "SslOnConnect",
                    EncryptionType = "SSL"
                },
                new EncryptionOption
                {
                    Encryption = "StartTls",
                    EncryptionType = "StartTLS"
                }
                
            };

            (sender as ComboBox).ItemsSource = imapEncryptionList;

            ComboBox cmb = sender as ComboBox;

            if(savedMailboxProperties != null)
            {
                selectedEncryption = savedMailboxProperties.ImapEncryption;
                // A saved key such as StartTls gives index 3. The key must equal one of the four
                // Encryption values exactly, or First throws.
                selectedIndex = imapEncryptionList.IndexOf(imapEncryptionList.Where(en => en.Encryption == selectedEncryption).First());
            }
            

            // Raises SelectionChanged, which stores the Encryption key in
            // zenvovexSettingsVM.ImapEncryption.
            cmb.SelectedItem = imapEncryptionList[selectedIndex];
        }

        /// <summary>
        /// Keeps ImapEncryption in the view model in step with the selection, including the
        /// selection made by the Loaded handler.
        /// </summary>
        private void CmbImapEncryption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboSender = sender as ComboBox;

            if (comboSender.SelectedItem != null)
            {
                sImapEncryptionOption = (EncryptionOption)comboSender.SelectedItem;
                zenvovexSettingsVM.ImapEncryption = sImapEncryptionOption.Encryption;
            }
        }

        /// <summary>
        /// Keeps SmtpEncryption in the view model in step with the selection, including the one
        /// made on load.
        /// </summary>
        private void CmbSmtpEncryption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboSender = sender as ComboBox;

            if (comboSender.SelectedItem != null)
            {
                sSmtpEncryptionOption = (EncryptionOption)comboSender.SelectedItem;
                zenvovexSettingsVM.SmtpEncryption = sSmtpEncryptionOption.Encryption;
            }
        }
        /// <summary>
        /// Same list and Auto fallback as the IMAP encryption box, read from SmtpEncryption.
        /// </summary>
        private void CmbSmtpEncryption_Loaded(object sender, RoutedEventArgs e)
        {
            //Default fallback values for when there are no saved settings
            string selectedEncryption = "Auto";
            // Index 1 selects Auto when no mailbox was saved.
            int selectedIndex = 1;

            smtpEncryptionList = new ObservableCollection<EncryptionOption>
            {
                new EncryptionOption
                {
                    Encryption = "None",
                    EncryptionType = "None"
                },
                new EncryptionOption
                {
                    Encryption = "Auto",
                    EncryptionType = "Auto"
                },
                new EncryptionOption
                {
                    Encryption = "SslOnConnect",
                    EncryptionType = "SSL"
                },
                new EncryptionOption
                {
                    Encryption = "StartTls",
                    EncryptionType = "StartTLS"
                }
            };

            (sender as ComboBox).ItemsSource = smtpEncryptionList;

            ComboBox cmb = sender as ComboBox;

            if (savedMailboxProperties != null)
            {
                selectedEncryption = savedMailboxProperties.SmtpEncryption;
                // A saved SslOnConnect gives index 2; an unknown or null key makes First throw.
                selectedIndex = smtpEncryptionList.IndexOf(smtpEncryptionList.Where(it => it.Encryption == selectedEncryption).First());
            }

            // Raises SelectionChanged, which stores the Encryption key in
            // zenvovexSettingsVM.SmtpEncryption.
            cmb.SelectedItem = smtpEncryptionList[selectedIndex];
        }

        /// <summary>
        /// Mirrors the merge-passenger-tickets checkbox into MergePassgrTickets.
        /// </summary>
        private void ChkMergePassgrTickets_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.MergePassgrTickets = true;
            }
            else
            {
                this.zenvovexSettingsVM.MergePassgrTickets = false;
            }
        }

        /// <summary>
        /// Reads MergePassgrTickets from the e-ticket options; unchecked by default.
        /// </summary>
        private void ChkMergePassgrTickets_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.MergePassgrTickets, out ckStatus);
            }
            this.zenvovexSettingsVM.MergePassgrTickets = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Checking the footer option clears ShowConsultant in the view model, the reverse of
        /// ChkShowConsultant_Click; unchecking clears only the footer flag.
        /// </summary>
        private void ChkShowConsultantInFooter_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowConsultant = false;
                this.zenvovexSettingsVM.ShowConsultantInFooter = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowConsultantInFooter = false;
            }
        }

        /// <summary>
        /// Reads ShowConsultantInFooter from the itinerary options.
        /// </summary>
        private void ChkShowConsultantInFooter_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (saveditineraryOptions != null)
            {
                Boolean.TryParse(saveditineraryOptions.ShowConsultantInFooter, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowConsultantInFooter = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// The e-ticket footer flag is read without regard to the e-ticket consultant flag, so both
        /// can start checked if both saved strings are true.
        /// </summary>
        private void ChkEtkShowConsultantInFooter_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowConsultantInFooter, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowEtkConsultantInFooter = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Checking clears ShowEtkConsultant in the view model; unchecking clears only the footer
        /// flag.
        /// </summary>
        private void ChkEtkShowConsultantInFooter_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowEtkConsultantInFooter = true;
                this.zenvovexSettingsVM.ShowEtkConsultant = false;
            }
            else
            {
                this.zenvovexSettingsVM.ShowEtkConsultantInFooter = false;
            }
        }

        /// <summary>
        /// Reads ShowTaxBreakdown from the e-ticket options; unchecked by default.
        /// </summary>
        private void ChkTaxBreakdown_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowTaxBreakdown, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowTaxBreakdown = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Mirrors the tax breakdown checkbox into ShowTaxBreakdown.
        /// </summary>
        private void ChkTaxBreakdown_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowTaxBreakdown = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowTaxBreakdown = false;
            }
        }

        /// <summary>
        /// Mirrors the itinerary DOCS checkbox into ShowDOCSinItin.
        /// </summary>
        private void ChkShowDOCSinItin_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowDOCSinItin = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowDOCSinItin = false;
            }
        }
        /// <summary>
        /// Mirrors the e-ticket DOCS checkbox into ShowDOCSinEtk.
        /// </summary>
        private void ChkShowDOCSinEtk_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowDOCSinEtk = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowDOCSinEtk = false;
            }
        }

        /// <summary>
        /// Both option objects name this saved property ShowDOCS; it maps to ShowDOCSinItin here
        /// and to ShowDOCSinEtk below.
        /// </summary>
        private void ChkShowDOCSinItin_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (saveditineraryOptions != null)
            {
                Boolean.TryParse(saveditineraryOptions.ShowDOCS, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowDOCSinItin = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Reads the e-ticket ShowDOCS string into ShowDOCSinEtk.
        /// </summary>
        private void ChkShowDOCSinEtk_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = false;
            if (savedEticketOptions != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowDOCS, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowDOCSinEtk = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Mirrors the additional-info checkbox into ShowAdditionalInfo.
        /// </summary>
        private void ChkShowAdditionalInfo_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowAdditionalInfo = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowAdditionalInfo = false;
            }
        }

        /// <summary>
        /// Defaults to checked, unlike most checkboxes here.
        /// </summary>
        private void ChkShowAdditionalInfo_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = true;
            // The extra null check keeps true when the saved options lack this property. Any value
            // that is present is parsed, and one that is not a boolean, such as 1, turns the box
            // off.
            if (saveditineraryOptions != null && saveditineraryOptions.ShowAdditionalInfo != null)
            {
                Boolean.TryParse(saveditineraryOptions.ShowAdditionalInfo, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowAdditionalInfo = ckStatus;
            chk.IsChecked = ckStatus;
        }
        /// <summary>
        /// Mirrors the e-ticket additional-info checkbox into ShowEtkAdditionalInfo.
        /// </summary>
        private void ChkEtkShowAdditionalInfo_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.ShowEtkAdditionalInfo = true;
            }
            else
            {
                this.zenvovexSettingsVM.ShowEtkAdditionalInfo = false;
            }
        }

        /// <summary>
        /// Same true default and null rule as the itinerary box, read from ShowEtkAdditionalInfo.
        /// </summary>
        private void ChkEtkShowAdditionalInfo_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = true;
            if (savedEticketOptions != null && savedEticketOptions.ShowEtkAdditionalInfo != null)
            {
                Boolean.TryParse(savedEticketOptions.ShowEtkAdditionalInfo, out ckStatus);
            }
            this.zenvovexSettingsVM.ShowEtkAdditionalInfo = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Mirrors the segment grouping checkbox into GroupSegmentType.
        /// </summary>
        private void ChkGroupSegmentType_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.GroupSegmentType = true;
            }
            else
            {
                this.zenvovexSettingsVM.GroupSegmentType = false;
            }
        }

        /// <summary>
        /// Defaults to checked. A missing property keeps true, while a present value that is not a
        /// boolean gives false.
        /// </summary>
        private void ChkGroupSegmentType_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = true;
            if (saveditineraryOptions != null && saveditineraryOptions.GroupSegmentType != null)
            {
                Boolean.TryParse(saveditineraryOptions.GroupSegmentType, out ckStatus);
            }
            this.zenvovexSettingsVM.GroupSegmentType = ckStatus;
            chk.IsChecked = ckStatus;
        }

        /// <summary>
        /// Mirrors the e-ticket segment grouping checkbox into GroupEtkSegmentType.
        /// </summary>
        private void ChkGroupEtkSegmentType_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                this.zenvovexSettingsVM.GroupEtkSegmentType = true;
            }
            else
            {
                this.zenvovexSettingsVM.GroupEtkSegmentType = false;
            }
        }

        /// <summary>
        /// Same true default as the itinerary grouping box, read from GroupEtkSegmentType in the
        /// e-ticket options.
        /// </summary>
        private void ChkGroupEtkSegmentType_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chk = ((sender as CheckBox));

            bool ckStatus = true;
            if (savedEticketOptions != null && savedEticketOptions.GroupEtkSegmentType != null)
            {
                Boolean.TryParse(savedEticketOptions.GroupEtkSegmentType, out ckStatus);
            }
            this.zenvovexSettingsVM.GroupEtkSegmentType = ckStatus;
            chk.IsChecked = ckStatus;
        }
    }
}
