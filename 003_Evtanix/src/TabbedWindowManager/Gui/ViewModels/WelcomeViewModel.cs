/*
 * Lets the user pick a FeatureMode and hands it out of the process as the exit code when they
 * continue.
 */
using System;

using Caliburn.Micro;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
  internal sealed class WelcomeViewModel : Screen
  {
    #region Public properties

    public string AppName
    {
      get { return "TidyTabs"; }
    }

    public FeatureMode Choice
    {
      get { return m_choice; }
      set
      {
        if (m_choice != value)
        {
          m_choice = value;
          // Choice drives CanContinue, so bound controls must be told both changed.
          NotifyOfPropertyChange(() => CanContinue);
          NotifyOfPropertyChange(() => Choice);
        }
      }
    }

    public bool CanContinue
    {
      // Continue stays disabled while Choice is the zero value.
      get { return Choice != 0; }
    }

    #endregion // Public properties

    #region Public methods

    public void Continue()
    {
      // The exit code is the choice's numeric value, e.g. a mode worth 2 exits with code 2.
      Environment.ExitCode = (int)Choice;
      TryCloseAsync();
    }

    #endregion // Public methods

    #region Fields

    private FeatureMode m_choice;

    #endregion // Fields
  }
}
