/*
 * Registers a new Steam library folder by adding a numbered path entry to the Steam library
 * folders file named in the configuration, then creating the folder and its SteamApps subfolder on
 * disk. Start runs every step in order on the calling thread: read the lines, reject a path
 * already listed, compute the next number, insert the entry, write the file back and build the
 * directory tree. Each step adds one to WorkDone. Every change of State raises notifications and
 * goes through OnStateChanged, which logs the transition and returns the SteamClientCloser taken
 * from the shared resources once the task has finished.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using NLog;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
  class CreateSteamLibrary : IWorkload, INotifyPropertyChanged, ISharedWorkloadResourceConsumer
  {
    private static Logger Logger = LogManager.GetCurrentClassLogger();

    private string _filePath;
    private string _libraryPath;
    private SteamClientCloser _steamClientCloser;

    #region Indications métiers

    public string Title
    {
      get { return _title; }
      private set
      {
        if (String.Equals(_title, value, StringComparison.Ordinal)) return;
        _title = value;
        OnPropertyChanged(nameof(Title));
      }
    }
    private string _title;

    public string Description
    {
      get { return _description; }
      private set
      {
        if (String.Equals(_description, value, StringComparison.Ordinal)) return;
        _description = value;
        OnPropertyChanged(nameof(Description));
      }
    }
    private string _description;

    public string Icon
    {
      get { return _icon; }
      private set
      {
        if (String.Equals(_icon, value, StringComparison.Ordinal)) return;
        _icon = value;
        OnPropertyChanged(nameof(Icon));
      }
    }
    private string _icon = "Steam";

    #endregion

    #region Etat de la tâche

    /// <summary>
    /// The setter notifies CanStart and CanCancel first, then runs OnStateChanged for logging and
    /// release, and notifies State last.
    /// </summary>
    public WorkloadState State
    {
      get { return _state; }
      private set
      {
        if (_state == value) return;
        var previousState = State;
        _state = value;
        OnPropertyChanged(nameof(CanStart));
        OnPropertyChanged(nameof(CanCancel));
        OnStateChanged(previousState, State);
        OnPropertyChanged(nameof(State));

      }
    }
    private WorkloadState _state;

    public string ErrorMessage
    {
      get { return _errorMessage; }
      private set
      {
        if (String.Equals(_errorMessage, value)) return;
        _errorMessage = value;
        OnPropertyChanged(nameof(ErrorMessage));
      }
    }
    private string _errorMessage;

    #endregion

    #region Travail

    public long WorkDone
    {
      get { return _workDone; }
      private set
      {
        if (_workDone == value) return;
        _workDone = value;
        OnPropertyChanged(nameof(WorkToDo));
        OnPropertyChanged(nameof(WorkDone));
      }
    }
    private long _workDone;

    public long WorkQuantity
    {
      get { return _workQuantity; }
      private set
      {
        if (_workQuantity == value) return;
        _workQuantity = value;
        OnPropertyChanged(nameof(WorkToDo));
        OnPropertyChanged(nameof(WorkQuantity));
      }
    }
    public long WorkToDo { get => WorkQuantity - WorkDone; }
    /// <summary>
    /// Six steps, one for each WorkDone increment in Start, so WorkToDo falls from 6 to 0 on a
    /// completed run; a failed run stops at the step that threw.
    /// </summary>
    private long _workQuantity = 1 + 5;

    #endregion

    #region Ressources mutualisables

    /// <summary>
    /// The owner must assign this before Start, which fetches the SteamClientCloser from it. If it
    /// is null, that call throws inside the try block and the task ends Failled.
    /// </summary>
    public ISharedWorkloadResources SharedWorkloadResources
    {
      private get { return _sharedWorkloadResources; }
      set
      {
        if (Equals(_sharedWorkloadResources, value)) return;
        _sharedWorkloadResources = value;
        OnPropertyChanged(nameof(SharedWorkloadResources));
      }
    }
    private ISharedWorkloadResources _sharedWorkloadResources;

    #endregion

    public CreateSteamLibrary(SteamConfiguration Configuration, string LibraryPath)
    {
      this._filePath = Configuration.LibraryFoldersVdf;
      this._libraryPath = LibraryPath;
      // Path.GetPathRoot keeps only the drive part, so "D:\Games\Steam" gives the title "Create a
      // Steam library on D:\".
      this.Title = $"Create a Steam library on {Path.GetPathRoot(LibraryPath)}";
    }

    public bool CanStart => State == WorkloadState.Ready;

    public void Start()
    {
      // This is thrown outside the try block, so a repeated call reaches the caller instead of
      // turning the task Failled.
      if (State != WorkloadState.Ready) throw new ApplicationException("task already started");
      try
      {
        // The closer is taken before State becomes Started, so a failure here moves Ready straight
        // to Failled with nothing to release.
        _steamClientCloser = SharedWorkloadResources.Get<SteamClientCloser>();
        State = WorkloadState.Started;

        string[] lines = ReadFile(_filePath);
        WorkDone++;

        if (LibraryAlreadyExists(lines, _libraryPath)) throw new ApplicationException("the library already exists");
        WorkDone++;

        int newIndex = GetNextIndex(lines);
        WorkDone++;

        // Backslashes are doubled inside the quoted path, so number 2 and D:\Games give the line
        // \t"2"\t\t"D:\\Games".
        lines = AddLineAtEnd(lines, $"\t\"{newIndex}\"\t\t\"{_libraryPath.Replace(@"\", @"\\")}\"");
        WorkDone++;

        WriteFile(_filePath, lines);
        WorkDone++;

        CreateLibraryTree(_libraryPath);
        WorkDone++;

        State = WorkloadState.Completed;
      }
      catch (Exception exception)
      {
        // Steps already done before the exception stay done; for example, a written file is not
        // restored if creating the folder fails.
        ErrorMessage = exception.Message;
        State = WorkloadState.Failled;
      }
    }

    public bool CanPause => false;
    public void Pause() => throw new NotImplementedException();

    public bool CanResume => false;
    public void Resume() => throw new NotImplementedException();

    public bool CanCancel => !State.IsFinished();
    /// <summary>
    /// Cancelling from Ready makes any later Start throw "task already started", because Start
    /// requires Ready.
    /// </summary>
    public void Cancel()
    {
      if (State.IsFinished()) throw new ApplicationException("task not cancelable");
      State = WorkloadState.Canceled;
    }

    private string[] ReadFile(string FilePath)
    {
      return File.ReadAllLines(FilePath);
    }

    private bool LibraryAlreadyExists(string[] Lines, string LibraryPath)
    {
      foreach (var line in Lines)
      {
        // Matches only lines made of a quoted number and a quoted path. Headers, braces and other
        // keys are skipped.
        var match = Regex.Match(line, "^\\s*\"([0-9]*)\"\\s*\"([^\"]*)\"$", RegexOptions.IgnoreCase);
        if (match.Success)
        {
          string path = match.Groups[2].Value;
          if (AppUtils.PathEquals(path, LibraryPath)) return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns one more than the highest entry number, starting from 0: entries "1" and "3" give 4,
    /// and a file with no entries gives 1.
    /// </summary>
    private int GetNextIndex(string[] Lines)
    {
      int maxIndex = 0;
      foreach (var line in Lines)
      {
        var match = Regex.Match(line, "^\\s*\"([0-9]*)\"\\s*\"([^\"]*)\"$", RegexOptions.IgnoreCase);
        if (match.Success)
        { 
          int actualIndex = int.Parse(match.Groups[1].Value);
          maxIndex = Math.Max(maxIndex, actualIndex);
        }
      }
      return maxIndex + 1;
    }

    /// <summary>
    /// Copies the lines and inserts the new entry just before each line that is exactly "}" with no
    /// indentation, so indented closing braces of nested blocks are passed over.
    /// </summary>
    private string[] AddLineAtEnd(string[] Lines, string Line)
    {
      List<string> lines = new List<string>();
      foreach (var line in Lines)
      {
        if (line == "}") lines.Add(Line);
        lines.Add(line);
      }
      return lines.ToArray();
    }

    private void WriteFile(string FilePath, string[] Lines)
    {
      File.WriteAllLines(FilePath, Lines);
    }

    private void CreateLibraryTree(string LibraryPath)
    {
      // CreateDirectory also creates missing parent folders and does nothing when a folder already
      // exists.
      Directory.CreateDirectory(LibraryPath);
      Directory.CreateDirectory($@"{LibraryPath}\SteamApps");
    }

    /// <summary>
    /// Asks only for the SteamClientCloser, and only until the task has finished.
    /// </summary>
    public bool NeedSharedResource(Type ResourceType)
    {
      return !State.IsFinished() && ResourceType == typeof(SteamClientCloser);
    }
    /// <summary>
    /// Failled is logged as an error with its message. Other transitions are logged as information,
    /// except a cancel before start. Once the task is finished, the closer is released if Start
    /// obtained one.
    /// </summary>
    private void OnStateChanged(object before, object after)
    {
      if (State == WorkloadState.Failled)
      {
        Logger.Error($"create library: status={State}, type=steam, path='{this._libraryPath}', error='{ErrorMessage}'");
      }
      else if (!((WorkloadState)before == WorkloadState.Ready && State == WorkloadState.Canceled))
      {
        Logger.Info($"create library: status={State}, type=steam, path='{this._libraryPath}'");
      }
      if (State.IsFinished() && _steamClientCloser != null)
      {
        SharedWorkloadResources.Release(_steamClientCloser);
      }
    }
    #region INotifyPropertyChanged Members

    /// <summary>
    /// Raised when a property on this object has a new value.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises this object's PropertyChanged event.
    /// </summary>
    /// <param name="propertyName">The property that has a new value.</param>
    public virtual void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate to a local stops a subscriber that leaves between the null check and
      // the call from causing a null invocation.
      var handler = this.PropertyChanged;
      if (handler != null)
      {
        var e = new PropertyChangedEventArgs(propertyName);
        handler(this, e);
      }
    }

    #endregion // INotifyPropertyChanged Members


  }
}
