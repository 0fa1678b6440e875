/*
 * Shows license status in an about dialog, allowing one open dialog at a time across the system.
 * The constructor claims a named mutex without waiting and throws if it is held. It then tries a
 * license file under the app-data path and then one under the common app-data path. The first that
 * verifies and passes every check sets LicenseInfo and Licensed. Closing the dialog releases the
 * mutex.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Caliburn.Micro;

using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui;
using Evtanix.TabbedWindowManager.Gui.Properties;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
  internal sealed class AboutViewModel : Screen
  {
    #region Public properties

    public bool Licensed
    {
      get { return m_licensed; }
      private set
      {
        // Raises a change notification only when the value actually changes.
        if (m_licensed != value)
        {
          m_licensed = value;
          NotifyOfPropertyChange(() => Licensed);
        }
      }
    }

    public string LicenseInfo
    {
      get { return m_licenseInfo; }
      private set
      {
        if (!string.Equals(m_licenseInfo, value, StringComparison.Ordinal))
        {
          m_licenseInfo = value;
          NotifyOfPropertyChange(() => LicenseInfo);
        }
      }
    }

    #endregion // Public properties

    #region Constructors

    public AboutViewModel()
    {
      // A zero timeout returns at once: false means the mutex is already held, here or in another
      // process, because it is named.
      if (!m_mutex.WaitOne(0))
        throw new Exception("An instance of " + GetType().FullName + " already exists in the system");

      string[] licenseFileNames = new[]
      {
        AppUtils.GetAppDataPath(true) + "TidyTabs.cle",
        AppUtils.GetCommonAppDataPath(true) + "TidyTabs.cle"
      };

      // The first path whose license passes wins; if none does, Licensed stays false and
      // LicenseInfo stays null.
      foreach (string licenseFileName in licenseFileNames)
      {
        try
        {
          var verifier = new LicenseVerifier(new List<PublicKey>
          {
            new PublicKey(Resources.PublicKey),
            new PublicKey(Resources.PublicKey2)
          });
          License license = verifier.Verify(new SignedLicense(licenseFileName, true));

          // The date and version checks pass only when they return 0.
          if (license != null &&
              license.CheckDateValidity(DateTime.Now) == 0 &&
              license.CheckVersionValidity("1.22.2") == 0 &&
              license.CheckBindingValidity(AppUtils.GetUserId()) &&
              license["T"] != "T")
          {
            LicenseInfo = CryptoLicenseUtils.FormatLicenseInfo(license);
            Licensed = true;
            break;
          }
        }
        catch
        {
        }
      }
    }

    #endregion // Constructors

    #region Public methods

    public void Ok()
    {
      TryCloseAsync();
    }

    protected override System.Threading.Tasks.Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
      // A closed dialog lets another one open.
      if (close)
        m_mutex.ReleaseMutex();
      return base.OnDeactivateAsync(close, cancellationToken);
    }

    #endregion // Public methods

    #region Fields

    private bool m_licensed;
    private string m_licenseInfo;

    /// <summary>
    /// Created without taking ownership; the constructor acquires it and OnDeactivateAsync releases
    /// it on close.
    /// </summary>
    private Mutex m_mutex = new Mutex(false, typeof(AboutViewModel).FullName + ".Mutex");

    #endregion // Fields
  }
}
