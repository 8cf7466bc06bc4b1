using System;

namespace FenmeBex.DesktopConsole.Licensing
{
    /// <summary>
    /// Where the trial start and the licence key are kept.
    /// </summary>
    public interface ILicenseStorage
    {
        void CreateTrial(DateTime now);

        /// <summary>
        /// Days left of the trial, 0 once it has run out, -1 when no valid trial is stored.
        /// </summary>
        int GetDaysLeft();

        string GetLicenseKey();

        void SetLicenseKey(string key);
    }
}
