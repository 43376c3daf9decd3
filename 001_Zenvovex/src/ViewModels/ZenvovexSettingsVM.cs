/*
 * Loads the user's document and email preferences from two JSON files in the roaming
 * application-data folder. It turns the view model's flags into option objects for the itinerary
 * and e-ticket documents, the email actions and the mailbox. The constructor reads the email file
 * into SavedEmailSettings and the document file into SavedZenvovexSettings, then copies that
 * file's itinerary and e-ticket parts into static properties shared by every instance. The
 * bindable flags raise change notifications. Each Get method reads them at call time, stores a new
 * object in the matching instance property and returns it.
 */
using System;
using Zenvovex.Common;
using Zenvovex.Models;
using Travelport.MvvmHelper;
using Travelport.MvvmHelper.ViewModels;
using Travelport.Smartpoint.Helpers;

namespace Zenvovex.ViewModels
{
    public class ZenvovexSettingsVM : ViewModelBase
    {
        /// <summary>
        /// Static initializers run top to bottom, so this must stay above the two paths built from
        /// it.
        /// </summary>
        private static string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// The document settings file; its ItineraryOptions and EticketOptions parts end up in the
        /// static Saved properties.
        /// </summary>
        private static string tsFullPath = string.Format(@"{0}\Zenvovex\zenvovexsettings.json", appDataFolder);
        /// <summary>
        /// The email settings file, read only into SavedEmailSettings; the separate Email fields
        /// below are not filled from it.
        /// </summary>
        private static string emlFullPath = string.Format(@"{0}\Zenvovex\emailsettings.json", appDataFolder);
        /// <summary>
        /// Built on first use of the class, after the paths above, so both files are read at that
        /// point only; later edits to the files are not seen.
        /// </summary>
        private static ZenvovexSettingsVM _instance = new ZenvovexSettingsVM();

        /// <summary>
        /// Every new instance rereads both files, not just the shared one. The email file is read
        /// whether or not the document file exists, and a missing file leaves its related
        /// properties as they were.
        /// </summary>
        public ZenvovexSettingsVM()
        {
            if(System.IO.File.Exists(emlFullPath))
                ReadEmailSettings();
            if (System.IO.File.Exists(tsFullPath))
            {
                ReadSettings();
                // Must follow ReadSettings so it sees the freshly read SavedZenvovexSettings. If
                // that read failed, the property is still null on a new instance, and the static
                // options keep their earlier values.
                LoadSettings();
            }
        }

        public static ZenvovexSettingsVM Instance
        {
            get { return _instance; }
        }
        /// <summary>
        /// These two are static, so one value is shared by all instances. LoadSettings sets them,
        /// and building any new instance while the document file exists replaces them with what the
        /// file holds at that moment.
        /// </summary>
        public static ItineraryOptions SavedItineraryOptions { get; set; }
        public static EticketOptions SavedEticketOptions { get; set; }
        /// <summary>
        /// An instance value read from the email file. ItineraryOptions, EticketOptions,
        /// EmailActionOptions and MailBox below are instead overwritten on each call of the
        /// matching Get method.
        /// </summary>
        public EmailSettings SavedEmailSettings { get; set; }
        public ItineraryOptions ItineraryOptions { get; set; }
        public EticketOptions EticketOptions { get; set; }
        public EmailActionOption EmailActionOptions { get; set; }
        public MailBoxProperties MailBox { get; set; }
        public EmailSettings EmailSettings { get; set; }

        /// <summary>
        /// Read only by GetMailBoxProperties. They start as null strings, port 0 and DraftsOnly
        /// false, and keep whatever a caller assigns, since this class does not load them.
        /// </summary>
        public string EmailName { get; set; }
        public string EmailEmailAddress { get; set; }
        public string EmailImapServer { get; set; }
        public string EmailImapUserName { get; set; }
        public string EmailImapPassword { get; set; }
        public int EmailImapPort { get; set; }
        public string EmailSmtpServer { get; set; }
        public string EmailSmtpUserName { get; set; }
        public string EmailSmtpPassword { get; set; }
        public int EmailSmtpPort { get; set; }
        public bool DraftsOnly { get; set; }
        public RootZenvovexSettings SavedZenvovexSettings { get; set; }

        /// <summary>
        /// Template and document-type choices start null and are copied as they are into the option
        /// objects, so an unselected value reaches them as null.
        /// </summary>
        private string _selectedItinTemplate;
        private string _selectedEtktTemplate;
        private string _selectedItinDocumentType;
        private string _selectedEtktDocumentType;
        private string _smtpEncryption;
        private string _imapEncryption;
        /// <summary>
        /// Most flags start false. The consultant, DOCS, additional-info and grouping flags for
        /// both documents start true, so those sections appear until turned off.
        /// </summary>
        private bool _showBookingClass;
        private bool _showItineraryRemarks;
        private bool _show24hrsFormat;
        private bool _showEtk24hrsFormat;
        private bool _separateItinerary;
        private bool _showConsultant = true;
        private bool _showConsultantInFooter;
        private bool _showWeatherInfo;
        private bool _showEtktItineraryRemarks;
        private bool _showFareConstruction;
        private bool _showFare;
        private bool _showTaxBreakdown;
        private bool _showServiceCharge;
        private bool _showEtkWeatherInfo;
        private bool _showEtkConsultant = true;
        private bool _showEtkConsultantInFooter;
        private bool _showEtktBookingClass;
        private bool _smtpEnabled;
        private bool _mailclientEnabled;
        private bool _systemGenerated;
        private bool _mergePassgrTickets;
        private bool _showDOCSinItin = true;
        private bool _showDOCSinEtk = true;
        private bool _showAdditionalInfo = true;
        private bool _showEtkAdditionalInfo = true;
        private bool _groupSegmentType = true;
        private bool _groupEtkSegmentType = true;
        private Utils util = new Utils();

        /// <summary>
        /// Each setter raises PropertyChanged with its own name as a literal string. Renaming a
        /// property without changing that string stops its bound controls from updating.
        /// </summary>
        public string SelectedItinTemplate
        {
            get
            { return _selectedItinTemplate; }
            set { _selectedItinTemplate = value; OnPropertyChanged("SelectedItinTemplate"); }
        }
        public string SelectedEtktTemplate
        {
            get
            { return _selectedEtktTemplate; }
            set { _selectedEtktTemplate = value; OnPropertyChanged("SelectedEtktTemplate"); }
        }
        public string SelectedItinDocumentType
        {
            get
            { return _selectedItinDocumentType; }
            set { _selectedItinDocumentType = value; OnPropertyChanged("SelectedItinDocumentType"); }
        }
        public string SelectedEtktDocumentType
        {
            get
            { return _selectedEtktDocumentType; }
            set { _selectedEtktDocumentType = value; OnPropertyChanged("SelectedEtktDocumentType"); }
        }
        public string SmtpEncryption
        {
            get
            { return _smtpEncryption; }
            set { _smtpEncryption = value; OnPropertyChanged("SmtpEncryption"); }
        }
        public string ImapEncryption
        {
            get
            { return _imapEncryption; }
            set { _imapEncryption = value; OnPropertyChanged("ImapEncryption"); }
        }
        /// <summary>
        /// Itinerary flags carry no prefix, while e-ticket flags carry Etk or Etkt. Each Get method
        /// reads only its own set, so ShowBookingClass reaches only the itinerary and
        /// ShowEtktBookingClass only the e-ticket.
        /// </summary>
        public bool ShowBookingClass
        {
            get
            { return _showBookingClass; }
            set { _showBookingClass = value; OnPropertyChanged("ShowBookingClass"); }
        }
        public bool ShowItineraryRemarks
        {
            get
            { return _showItineraryRemarks; }
            set { _showItineraryRemarks = value; OnPropertyChanged("ShowItineraryRemarks"); }
        }
        public bool Show24hrsFormat
        {
            get
            { return _show24hrsFormat; }
            set { _show24hrsFormat = value; OnPropertyChanged("Show24hrsFormat"); }
        }
        public bool ShowEtk24hrsFormat
        {
            get
            { return _showEtk24hrsFormat; }
            set { _showEtk24hrsFormat = value; OnPropertyChanged("ShowEtk24hrsFormat"); }
        }
        /// <summary>
        /// Read only by GetItineraryOptions.
        /// </summary>
        public bool SeparateItinerary
        {
            get
            { return _separateItinerary; }
            set { _separateItinerary = value; OnPropertyChanged("SeparateItinerary"); }
        }
        public bool ShowConsultant
        {
            get
            { return _showConsultant; }
            set { _showConsultant = value; OnPropertyChanged("ShowConsultant"); }
        }
        public bool ShowConsultantInFooter
        {
            get
            { return _showConsultantInFooter; }
            set { _showConsultantInFooter = value; OnPropertyChanged("ShowConsultantInFooter"); }
        }
        public bool ShowWeatherInfo
        {
            get
            { return _showWeatherInfo; }
            set { _showWeatherInfo = value; OnPropertyChanged("ShowWeatherInfo"); }
        }
        public bool ShowEtktItineraryRemarks
        {
            get
            { return _showEtktItineraryRemarks; }
            set { _showEtktItineraryRemarks = value; OnPropertyChanged("ShowEtktItineraryRemarks"); }
        }
        /// <summary>
        /// ShowFareConstruction, ShowFare and ShowServiceCharge go only into the e-ticket options,
        /// even without the Etk prefix.
        /// </summary>
        public bool ShowFareConstruction
        {
            get
            { return _showFareConstruction; }
            set { _showFareConstruction = value; OnPropertyChanged("ShowFareConstruction"); }
        }
        public bool ShowTaxBreakdown
        {
            get
            { return _showTaxBreakdown; }
            set { _showTaxBreakdown = value; OnPropertyChanged("ShowTaxBreakdown"); }
        }
        public bool ShowFare
        {
            get
            { return _showFare; }
            set { _showFare = value; OnPropertyChanged("ShowFare"); }
        }
        public bool ShowServiceCharge
        {
            get
            { return _showServiceCharge; }
            set { _showServiceCharge = value; OnPropertyChanged("ShowServiceCharge"); }
        }
        public bool ShowEtkWeatherInfo
        {
            get
            { return _showEtkWeatherInfo; }
            set { _showEtkWeatherInfo = value; OnPropertyChanged("ShowEtkWeatherInfo"); }
        }
        public bool ShowEtkConsultant
        {
            get
            { return _showEtkConsultant; }
            set { _showEtkConsultant = value; OnPropertyChanged("ShowEtkConsultant"); }
        }
        public bool ShowEtkConsultantInFooter
        {
            get
            { return _showEtkConsultantInFooter; }
            set { _showEtkConsultantInFooter = value; OnPropertyChanged("ShowEtkConsultantInFooter"); }
        }
        public bool ShowEtktBookingClass
        {
            get
            { return _showEtktBookingClass; }
            set { _showEtktBookingClass = value; OnPropertyChanged("ShowEtktBookingClass"); }
        }
        /// <summary>
        /// Each document reads its own DOCS flag into the ShowDOCS entry of its options, so the two
        /// can differ.
        /// </summary>
        public bool ShowDOCSinItin
        {
            get { return _showDOCSinItin; }
            set { _showDOCSinItin = value; OnPropertyChanged("ShowDOCSinItin"); }
        }
        public bool ShowDOCSinEtk
        {
            get { return _showDOCSinEtk; }
            set { _showDOCSinEtk = value; OnPropertyChanged("ShowDOCSinEtk"); }
        }
        /// <summary>
        /// The three email-action flags are independent. Nothing here makes them exclusive, and
        /// GetEmailActionOptions copies all three as they stand.
        /// </summary>
        public bool SmtpEnabled
        {
            get
            { return _smtpEnabled; }
            set { _smtpEnabled = value; OnPropertyChanged("SmtpEnabled"); }
        }
        public bool MailclientEnabled
        {
            get
            { return _mailclientEnabled; }
            set { _mailclientEnabled = value; OnPropertyChanged("MailclientEnabled"); }
        }
        public bool SystemGenerated
        {
            get
            { return _systemGenerated; }
            set { _systemGenerated = value; OnPropertyChanged("SystemGenerated"); }
        }
        /// <summary>
        /// Used only by the e-ticket options.
        /// </summary>
        public bool MergePassgrTickets
        {
            get
            { return _mergePassgrTickets; }
            set { _mergePassgrTickets = value; OnPropertyChanged("MergePassgrTickets"); }
        }
        public bool ShowAdditionalInfo
        {
            get { return _showAdditionalInfo; }
            set { _showAdditionalInfo = value; OnPropertyChanged("ShowAdditionalInfo"); }
        }
        public bool ShowEtkAdditionalInfo
        {
            get { return _showEtkAdditionalInfo; }
            set { _showEtkAdditionalInfo = value; OnPropertyChanged("ShowEtkAdditionalInfo"); }
        }
        /// <summary>
        /// Both grouping flags start true and feed GroupSegmentType and GroupEtkSegmentType in
        /// their own documents.
        /// </summary>
        public bool GroupSegmentType
        {
            get { return _groupSegmentType; }
            set { _groupSegmentType = value; OnPropertyChanged("GroupSegmentType"); }
        }
        public bool GroupEtkSegmentType
        {
            get { return _groupEtkSegmentType; }
            set { _groupEtkSegmentType = value; OnPropertyChanged("GroupEtkSegmentType"); }
        }
        
        /// <summary>
        /// Builds a fresh object on each call and keeps it in EmailActionOptions, replacing the
        /// earlier one. Later flag changes do not reach an object already handed out.
        /// </summary>
        public EmailActionOption GetEmailActionOptions()
        {
            EmailActionOptions = new EmailActionOption
            {
                MailclientEnabled = this.MailclientEnabled,
                SmtpEnabled = this.SmtpEnabled,
                SystemGenerated = this.SystemGenerated
            };
            return EmailActionOptions;
        }

        public MailBoxProperties GetMailBoxProperties()
        {
            // The arguments are positional: name and address, then IMAP user, password, server,
            // port and encryption, then the same five for SMTP, then DraftsOnly. Reordering them
            // here changes which value lands in which slot.
            MailBox = new MailBoxProperties(EmailName,
                                EmailEmailAddress,
                                EmailImapUserName,
                                EmailImapPassword,
                                EmailImapServer,
                                EmailImapPort,
                                ImapEncryption,
                                EmailSmtpUserName,
                                EmailSmtpPassword,
                                EmailSmtpServer,
                                EmailSmtpPort,
                                SmtpEncryption,
                                DraftsOnly
                                    );
            return MailBox;
        }

        public EticketOptions GetEticketOptions()
        {
            // Flags become the text True or False through bool.ToString, so readers of these
            // options compare strings, not booleans. Document is the fixed tag eticket, and
            // ShowBaggageDetails is always null.
            EticketOptions = new EticketOptions
            {
                Document = "eticket",
                SDocumentType = _selectedEtktDocumentType,
                SelectedTemplate = SelectedEtktTemplate,
                ShowBookingClass = this.ShowEtktBookingClass.ToString(),
                ShowServiceCharge = this.ShowServiceCharge.ToString(),
                ShowItineraryRemarks = this.ShowEtktItineraryRemarks.ToString(),
                ShowFare = this.ShowFare.ToString(),
                ShowFareConstruction = this.ShowFareConstruction.ToString(),
                ShowBaggageDetails = null,
                Show24hrsFormat = this.ShowEtk24hrsFormat.ToString(),
                ShowWeatherInfo = this.ShowEtkWeatherInfo.ToString(),
                ShowConsultant = this.ShowEtkConsultant.ToString(),
                ShowConsultantInFooter = this.ShowEtkConsultantInFooter.ToString(),
                MergePassgrTickets = this.MergePassgrTickets.ToString(),
                ShowDOCS = this.ShowDOCSinEtk.ToString(),
                ShowEtkAdditionalInfo = this.ShowEtkAdditionalInfo.ToString(),
                GroupEtkSegmentType = this.GroupEtkSegmentType.ToString()
            };
            return EticketOptions;
        }
        public ItineraryOptions GetItineraryOptions()
        {
            // Same pattern as the e-ticket options, with Document set to itinerary and the
            // unprefixed flags. For example, with ShowConsultant left at its default and
            // ShowBookingClass untouched, the result holds ShowConsultant = True and
            // ShowBookingClass = False.
            ItineraryOptions = new ItineraryOptions
            {
                Document = "itinerary",
                ShowItineraryRemarks = this.ShowItineraryRemarks.ToString(),
                ShowBookingClass = this.ShowBookingClass.ToString(),
                SDocumentType = _selectedItinDocumentType,
                SelectedTemplate = SelectedItinTemplate,
                ShowBaggageDetails = null,
                Show24hrsFormat = this.Show24hrsFormat.ToString(),
                ShowWeatherInfo = this.ShowWeatherInfo.ToString(),
                SeparateItinerary = this.SeparateItinerary.ToString(),
                ShowConsultantInFooter = this.ShowConsultantInFooter.ToString(),
                ShowConsultant = this.ShowConsultant.ToString(),
                ShowDOCS = this.ShowDOCSinItin.ToString(),
                ShowAdditionalInfo = ShowAdditionalInfo.ToString(),
                GroupSegmentType = GroupSegmentType.ToString()
            };
            return ItineraryOptions;
        }

        /// <summary>
        /// Always returns false, whether the read succeeds or fails. A parse or read error is shown
        /// to the user and leaves SavedZenvovexSettings unchanged.
        /// </summary>
        private bool ReadSettings()
        {
            bool rc = false;
            if (System.IO.File.Exists(tsFullPath))
            {
                try
                {
                    // If the file holds the JSON literal null, this succeeds and sets
                    // SavedZenvovexSettings to null, which LoadSettings then skips.
                    RootZenvovexSettings itineraryDocumentSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<RootZenvovexSettings>(System.IO.File.ReadAllText(tsFullPath));
                    this.SavedZenvovexSettings = itineraryDocumentSettings;
                }
                catch (Exception ex)
                {
                    // Only the exception text is shown, and the method carries on rather than
                    // rethrowing.
                    Helper.ShowMessageBox(ex.Message);
                }
            }
            return rc;
        }
        private bool ReadEmailSettings()
        {
            // Like ReadSettings, this returns false every time and reports errors in a message box
            // instead of throwing. On failure, SavedEmailSettings keeps its previous value, which
            // is null on a new instance.
            bool rc = false;
            if (System.IO.File.Exists(emlFullPath))
            {
                try
                {
                    var setting = Newtonsoft.Json.JsonConvert.DeserializeObject<EmailSettings>(System.IO.File.ReadAllText(emlFullPath));
                    this.SavedEmailSettings = setting;
                }
                catch (Exception ex)
                {
                    Helper.ShowMessageBox(ex.Message);
                }
            }
            return rc;
        }

        /// <summary>
        /// Does nothing when no document settings were read. Otherwise it sets both statics
        /// together from the same loaded object, overwriting whatever they held.
        /// </summary>
        private void LoadSettings()
        {
            if (SavedZenvovexSettings != null)
            {
                SavedItineraryOptions = SavedZenvovexSettings.ItineraryOptions;
                SavedEticketOptions = SavedZenvovexSettings.EticketOptions;
            }
        }
    }
}
