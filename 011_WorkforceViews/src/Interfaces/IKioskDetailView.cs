/*
 * Disposable form contract for a kiosk's settings. It exposes its presenter as a read-write
 * KioskDetailPresenter property, not through attach and detach methods. Nearly every setting is a
 * read-write bool, int or string property, so the presenter both loads values into the view and
 * reads edits back. Areas are filled with AddArea after ClearArea, and SelectKioskArea and
 * UnSelectKioskArea mark individual areas on or off.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IKioskDetailView : IDisposable
	{
		KioskDetailPresenter Presenter { get; set; }
        void AddArea(Area area);
		bool AdjustActivities { get; set; }
		string AdminPIN { get; set; }
		string AreaName { get; set; }
		void ClearArea();
        string Description { get; set; }
        bool EnableOngoingAvailabilityFunctions { get; set; }
		/// <summary>
		/// DeviceType, PaperSize and ConnectionType are carried as plain ints rather than enum
		/// types, so the contract itself imposes no range on them.
		/// </summary>
		int DeviceType { get; set; }
		bool Display();
		bool DisplaySummaryScreen { get; set; }
		int PaperSize { get; set; }
		bool GenericText { get; set; }
        /// <summary>
        /// FAR and Minutia are plain read-write ints; this contract enforces no bounds on them.
        /// </summary>
        int FAR { get; set; }
        /// <summary>
        /// The six grace-period ints are separate from the IsGracePeriodEnabled flag, so their
        /// values remain readable and writable whatever that flag holds.
        /// </summary>
        int GracePeriodClockOffMinutes { get; set; }
        int GracePeriodClockOnMinutes { get; set; }
        int GracePeriodTotalBreakMinutes { get; set; }
        int GracePeriodStartIncrement { get; set; }
        int GracePeriodEndIncrement { get; set; }
        int GracePeriodBreakLengthIncrement { get; set; }
        int ImageDpi { get; set; }
        bool IsGracePeriodEnabled { get; set; }
        int Minutia { get; set; }
        /// <summary>
        /// Proxy serial settings, including parity, data bits and stop bits, are all ints with no
        /// range set by the contract.
        /// </summary>
        int ProxyPort { get; set; }
        int ProxyBaudRate { get; set; }
        int ProxyDataBit { get; set; }
        int ProxyStopBit { get; set; }
        int ProxyTimeout { get; set; }
        int ProxyBufferThreshold { get; set; }
        int ProxyParity { get; set; }
        int ScreenSaverTimeOut { get; set; }
        int Threshold { get; set; }
		string IPAddress { get; set; }
		bool AutoViewUnreadMessages { get; set; }
        bool EnableAvailabilityFunctions { get; set; }
        bool AllowMinimise { get; set; }
        bool PrintSchedules { get; set; }
        bool PrintActuals { get; set; }
        bool IsEarlyStartPromptEnabled { get; set; }
        bool IsLateFinishPromptEnabled { get; set; }
        bool IsBreakTakenPromptEnabled { get; set; }
        bool IsPromptForBreakTypesEnabled { get; set; }
        string ExternalReferenceCode { get; set; }
        int ConnectionType { get; set; }
		void SelectKioskArea(Area area);
        void UnSelectKioskArea(Area area);
		void CloseDisplay();
		
        /// <summary>
        /// DisplayError returns void, so it only informs the user and hands no decision back to the
        /// caller.
        /// </summary>
        void DisplayError(string message, string caption);
    }
}
