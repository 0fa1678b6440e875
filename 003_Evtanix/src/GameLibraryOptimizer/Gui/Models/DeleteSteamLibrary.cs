/*
 * Removes an empty Steam library by dropping its numbered entry from the Steam library folders
 * file, shifting the entries numbered above it down by one, and deleting the library folder
 * recursively. Start refuses a library that still lists applications and takes the
 * SteamClientCloser from the shared resources. It then reads the file, finds the entry, rewrites
 * the lines, writes them back and deletes the folder, adding one to WorkDone per step. State
 * changes raise notifications and go through OnStateChanged, which logs them and releases the
 * closer once the task has finished.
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
  class DeleteSteamLibrary : IWorkload, INotifyPropertyChanged, ISharedWorkloadResourceConsumer
  {
    private static Logger Logger = LogManager.GetCurrentClassLogger();

    private string _filePath;
    private SteamLibrary _library;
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
    private string _icon = "DeleteForever";

    #endregion

    #region Etat de la tâche

    /// <summary>
    /// The setter notifies CanStart and CanCancel, then runs OnStateChanged for logging and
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
    /// <summary>
    /// Five steps, one for each WorkDone increment in Start, so WorkToDo goes from 5 to 0 on a
    /// completed run.
    /// </summary>
    private long _workQuantity = 1 + 4;
    public long WorkToDo { get => WorkQuantity - WorkDone; }

    #endregion

    #region Ressources mutualisables

    /// <summary>
    /// The owner must assign this before Start. The getter is private, so only this class reads it,
    /// when it fetches and releases the closer.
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

    public DeleteSteamLibrary(SteamConfiguration Configuration, SteamLibrary Library)
    {
      this._filePath = Configuration.LibraryFoldersVdf;
      this._library = Library;
      this.Title = $"Delete the Steam library {Library.Path}";
    }

    public bool CanStart => State == WorkloadState.Ready;

    public void Start()
    {
      // This is thrown outside the try block, so calling Start again reaches the caller rather
      // than marking the task Failled.
      if (State != WorkloadState.Ready) throw new ApplicationException("task already started");
      try
      {
        // This is checked before the closer is taken, so a non-empty library fails straight from
        // Ready without holding any shared resource.
        if (_library.Applications.Count > 0) throw new ApplicationException("the library is not empty");
        _steamClientCloser = SharedWorkloadResources.Get<SteamClientCloser>();
        State = WorkloadState.Started;

        string[] lines = ReadFile(_filePath);
        WorkDone++;

        int indexToRemove = GetIndexToRemove(lines, _library.Path);
        // -1 means no entry's path matched, which stops the run before the file is written.
        if (indexToRemove == -1) throw new ApplicationException("the library does not exists");
        WorkDone++;

        lines = RemoveLine(lines, indexToRemove);
        WorkDone++;

        WriteFile(_filePath, lines);
        WorkDone++;

        DeleteLibraryTree(_library.Path);
        WorkDone++;

        State = WorkloadState.Completed;
      }
      catch (Exception exception)
      {
        // Steps finished before the exception are not undone; for example, a rewritten file stays
        // rewritten if deleting the folder fails.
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

    /// <summary>
    /// Returns the number of the first entry, read top to bottom, whose path matches. Returns -1 if
    /// none matches.
    /// </summary>
    private int GetIndexToRemove(string[] Lines, string LibraryPath)
    {
      foreach (var line in Lines)
      {
        var match = Regex.Match(line, "^\\s*\"([0-9]*)\"\\s*\"([^\"]*)\"$", RegexOptions.IgnoreCase);
        if (match.Success)
        {
          int index = int.Parse(match.Groups[1].Value);
          string path = match.Groups[2].Value;
          if (AppUtils.PathEquals(path, LibraryPath)) return index;
        }
      }
      return -1;
    }

    /// <summary>
    /// Drops the entry numbered Index and shifts later entries down to close the gap: with entries
    /// 1, 2 and 3, removing 2 keeps 1 as written and rewrites 3 as 2. Rewritten entries use the tab
    /// layout used for created libraries and keep the path text as matched, with its escaping.
    /// Lines that are not entries pass through unchanged.
    /// </summary>
    private string[] RemoveLine(string[] Lines, int Index)
    {
      List<string> lines = new List<string>();
      foreach (var line in Lines)
      {
        var match = Regex.Match(line, "^\\s*\"([0-9]*)\"\\s*\"([^\"]*)\"$", RegexOptions.IgnoreCase);
        if (match.Success)
        {
          int index = int.Parse(match.Groups[1].Value);
          string path = match.Groups[2].Value;
          if (index == Index) continue;
          else if (index > Index) lines.Add($"\t\"{index - 1}\"\t\t\"{path}\"");
          else lines.Add(line);
        }
        else
        {
          lines.Add(line);
        }
      }
      return lines.ToArray();
    }

    private void WriteFile(string FilePath, string[] Lines)
    {
      File.WriteAllLines(FilePath, Lines);
    }

    private void DeleteLibraryTree(string LibraryPath)
    {
      // RealTime is switched off on the library object before its folder goes. Delete with true
      // removes all files and subfolders and throws if the folder is missing, which ends the run
      // as Failled.
      _library.RealTime = false;
      Directory.Delete(LibraryPath, true);
    }

    /// <summary>
    /// Asks only for the SteamClientCloser, and only until the task has finished.
    /// </summary>
    public bool NeedSharedResource(Type ResourceType)
    {
      return !State.IsFinished() && ResourceType == typeof(SteamClientCloser);
    }
    /// <summary>
    /// Failled is logged as an error with its message and other transitions as information, except
    /// a cancel before start. Once the task is finished, the closer is released if Start obtained
    /// one.
    /// </summary>
    private void OnStateChanged(object before, object after)
    {
      if (State == WorkloadState.Failled)
      {
        Logger.Error($"delete library: status={State}, type=steam, path='{this._library.Path}', error='{ErrorMessage}'");
      }
      else if (!((WorkloadState)before == WorkloadState.Ready && State == WorkloadState.Canceled))
      {
        Logger.Info($"delete library: status={State}, type=steam, path='{this._library.Path}'");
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
