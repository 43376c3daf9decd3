/*
 * Declares what a bridge host must provide: reading booking and sign-in data, refreshing and
 * enriching hotel segments, saving and sharing documents, diagnostics, terminal commands and
 * closing the window, with most data passed and returned as strings.
 */
using System;

namespace Zenvovex.Bridge
{
    public interface IBridgeHost
    {
        string GetPnrData();
        string GetAuthInfo();
        string GetCurrentRecordLocator();
        string GetCurrentWorkarea();
        string RefreshPnr();
        string EnrichHotelSegments(string segmentNumbersJson);
        string EnrichPassiveHotelSegments(string passiveInfoJson);
        string SaveAndOpenDocuments(string documentsJson);
        void OpenDocumentFolder(string folderPath);
        string CreateAndOpenEmailDraft(string savedFilesJson, string recipientsJson, string subject);
        string OpenWhatsAppWithMessage(string phoneNumber, string message);
        string GenerateDebugReport(string userDescription);
        void OpenLogsFolder();
        void SubmitToTerminal(string command);
        void CloseWindow();
        /// <summary>
        /// The event carries no arguments, so handlers learn only that a close was requested.
        /// </summary>
        event Action OnCloseRequested;
    }
}
