/*
 * Reads an extended M3U playlist into a list of entries, works out where each entry's file should
 * be copied or hard-linked under a target folder and how it should be written in a new playlist,
 * then does the copying and writes that playlist. Reading runs as a background task started by
 * ReadPlaylistAsync. Copying runs as another task started by CopyAsync, which first restarts
 * reading; Copy then waits for that read before it walks Entries. Both tasks pass every change to
 * Entries, sizes, states and errors through a SynchronizationContext captured when the task was
 * started, using blocking Send calls, so the starting call must come from the UI thread. Relative
 * targets are resolved against the output playlist's folder through the two path-conversion
 * helpers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;


namespace M3U_Copy.Domain
{
 public class M3Us: VMBase
 {
  /// <summary>
  /// Buffer length for the streamed copy in Copy; each read returns at most this many bytes, and
  /// progress is reported once per block.
  /// </summary>
  const int blocksize = 8196;

  #region attributes ########################################
  /// <summary>
  /// Total size of the entries read without errors; ReadPlaylist sums it once the whole file has
  /// been parsed.
  /// </summary>
  private long sizeInBytes = 0;
  /// <summary>
  /// Bytes copied so far in the current run; Copy resets it and adds to it per block or per skipped
  /// or linked entry.
  /// </summary>
  private long sizeCopiedInBytes = 0;
  #endregion

  #region non java bean static attributes ########################################
  /// <summary>
  /// Set by the constructor, so the most recently constructed object is the one ReadPlaylistAsync
  /// reaches through Instance.
  /// </summary>
  public static M3Us instance;
  #endregion
  
  #region static java bean attributes ########################################

  #region ReadPlaylist variables
  /// <summary>
  /// Replaced on each ReadPlaylistAsync call; Copy and ReadPlaylistWait wait on whichever task is
  /// stored here at that moment.
  /// </summary>
  public Task<bool> ReadPlaylistTask;
  /// <summary>
  /// Captured in ReadPlaylistAsync; every UI update made by ReadPlaylist is sent through it.
  /// </summary>
  public SynchronizationContext ReadPlaylistSynchronizationContext;
  /// <summary>
  /// A new source is made for each read, after the previous read has been stopped with the old one.
  /// </summary>
  public CancellationTokenSource ReadPlaylistCancellationTokenSource;
  #endregion

  #region copy variables
  /// <summary>
  /// Task running Copy; IsBusy looks only at this task, so a running read does not count as busy.
  /// </summary>
  public Task<bool> CopyTask;
  /// <summary>
  /// Captured in CopyAsync; Copy, ReadPlaylistWait and SavePlaylist send their UI updates and error
  /// reports through it.
  /// </summary>
  public SynchronizationContext CopySynchronizationContext;
  public CancellationTokenSource CopyCancellationTokenSource;
  #endregion
  
  /// <summary>
  /// Used for the UNC and administrative-share checks and conversions; it must be assigned before
  /// reading or path translation, because both call it directly.
  /// </summary>
  public SharesBase Shares;
  public bool ApplicationStarting { get; set; }
  public bool Loading { get; set; }
  /// <summary>
  /// True only while CopyTask has the Running status; a task that is created but not started, or is
  /// finished, canceled or faulted, reads as not busy.
  /// </summary>
  public bool IsBusy
  {
   get
   {
    if(CopyTask==null)
    return false;
    if(CopyTask.Status == TaskStatus.Running)
    return true;
    return false;
   }
  }
  /// <summary>
  /// The setter also raises a change for Entries, so views bound to the list refresh their totals.
  /// </summary>
  public long SizeInBytes
  {
   get { return this.sizeInBytes; }
   set
   {
    this.sizeInBytes = value;
    OnPropertyChanged(new PropertyChangedEventArgs("SizeInBytes"));
    OnPropertyChanged(new PropertyChangedEventArgs("SizeInKB"));
    OnPropertyChanged(new PropertyChangedEventArgs("Entries"));
   }
  }
  /// <summary>
  /// Integer division truncates: 1500 bytes shows as 1 KB.
  /// </summary>
  public long SizeInKB
  {
   get { return this.SizeInBytes/1024; }
  }
  public long SizeCopiedInBytes
  {
   get { return this.sizeCopiedInBytes; }
   set
   {
    this.sizeCopiedInBytes = value;
    OnPropertyChanged(new PropertyChangedEventArgs("SizeCopiedInBytes"));
    OnPropertyChanged(new PropertyChangedEventArgs("SizeCopiedInKB"));
    OnPropertyChanged(new PropertyChangedEventArgs("Entries"));
   }
  }
  /// <summary>
  /// Truncates the same way as SizeInKB.
  /// </summary>
  public long SizeCopiedInKB
  {
   get { return this.SizeCopiedInBytes/1024; }
  }
  #endregion

  #region non static java bean attributes ########################################

  #region java bean static attributes ########################################

  public static M3Us Instance
  {
   get
   {
    return M3Us.instance;
   }
  }

  #endregion

  #region error state
  public bool HasError { get; set; }
  public String ErrorMessage { get; set; }
  #endregion 

  #region model
  public IConfiguration Conf { get; set; }
  /// <summary>
  /// Changed only inside SynchronizationContext.Send callbacks while a task runs, so bound views
  /// see changes on the UI thread.
  /// </summary>
  public ObservableCollection<M3U> Entries { get; set; }
  #endregion

  #region view
  /// <summary>
  /// Grid selection and scrolling are called on it only from inside Send callbacks or from the
  /// thread that started the task.
  /// </summary>
  private IView view { get; set; }
  #endregion

  #endregion

  #region construction
  /// <summary>
  /// The static instance is set first, so code reaching Instance during or after construction gets
  /// this object.
  /// </summary>
  public M3Us(IConfiguration configuration,IView view_)
  {
   M3Us.instance = this;
   this.view = view_;
   ApplicationStarting = true;
   this.Conf = configuration;
   this.HasError = false;
   this.Entries = new ObservableCollection<M3U>();
  }
  #endregion 
 
  #region non static java bean methods
   
  #region java bean static methods
      
  #endregion 
 
  #region backgrund stuff
  /// <summary>
  /// Holds either a key such as "StatusCopying" or "StatusIdle", or resource text set directly by
  /// ReadPlaylistAsync; an empty string means no activity is shown.
  /// </summary>
  private string status="";
  public string Status
  {
   get
   {
    return this.status;
   }
   private set
   {
    this.status = value;
    OnPropertyChanged(new PropertyChangedEventArgs("Status"));
   }
  }
  /// <summary>
  /// Cancels only while the copy task is Running. The log line is written whenever a copy task
  /// exists, even one that has already ended. Always returns true, and any failure is recorded as
  /// an error.
  /// </summary>
  public bool CopyAsyncStop()
  {
   try
   {
    if(this.CopyTask!=null)
    {
     if(this.IsBusy==true)
     this.CopyCancellationTokenSource.Cancel(true);
     log.Info("Copy canceld.");     
    }
   }
   catch(Exception e)
   {
    log.Error("CopyAsyncStop",e);
    this.AddError("CopyAsyncStop",e.ToString());
    OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
   }
   return true;
  }
  /// <summary>
  /// Returns true once the task has started, not once copying has finished; the result of the copy
  /// comes back through entry states and Errors.
  /// </summary>
  public bool CopyAsync()
  {
   try
   {
    Status = "StatusCopying";
    // Progress and errors are reset before the task exists, so the UI never shows totals left over
    // from the previous run.
    this.SizeCopiedInBytes = 0;
    this.ClearErrors();
    // The read started here is the one Copy waits for before touching Entries. If the
    // configuration has errors, no new read starts and Copy waits on whatever read task is already
    // stored.
    this.ReadPlaylistAsync();// friss nehogy lemaradjuk valami esetleg 
    // Must be captured on the UI thread before the task starts, because Copy blocks on Send calls
    // to it.
    CopySynchronizationContext = SynchronizationContext.Current;
    this.CopyCancellationTokenSource = new System.Threading.CancellationTokenSource();
    CopyTask = new Task<bool>(() => this.Copy(this.CopyCancellationTokenSource.Token));
    // AfterCopy runs whatever way Copy ends, including cancellation or an exception.
    CopyTask.ContinueWith(t => this.AfterCopy());
    CopyTask.Start();
    return true;
   }
   catch(Exception e)
   {
    log.Error("CopyAsync",e);
    this.AddError("CopyAsync",e.ToString());
    OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
   }
   return false;
  }
  /// <summary>
  /// Runs on a pool thread after Copy ends, when CopyTask is no longer Running, so the IsBusy
  /// change it raises lets bound views read false.
  /// </summary>
  public void AfterCopy()
  {
   CopySynchronizationContext.Send((Object @object) => {
    OnPropertyChanged(new PropertyChangedEventArgs("IsBusy"));
   }, null);
  }
  /// <summary>
  /// Returns false on cancellation or on a failure outside the per-entry handling. Each Send blocks
  /// this worker until the UI thread has run the callback, so the closures over m3U, i and read see
  /// their current values.
  /// </summary>
  public bool Copy(CancellationToken ct)
  {
   var retval = true;
   M3U m3U = null;
   try
   {
    // The task runs now, so IsBusy reads true when the UI is told.
    this.CopySynchronizationContext.Send((Object @object) => {
     OnPropertyChanged(new PropertyChangedEventArgs("IsBusy"));
    }, null);
    ReadPlaylistWait(ReadPlaylistCancellationTokenSource.Token);
    // Relative targets are relative to the output playlist's folder, not to the working directory.
    var m3ufileDirNameAbsolutePath = ConvertToAbsolutePath(OS.AssemblyDirectory,Path.GetDirectoryName(this.Conf.MP3UFilenameOut));
    // The target root is created even when only the playlist is rewritten.
    var targetPathAbsolutePath = ConvertToAbsolutePath(m3ufileDirNameAbsolutePath,this.Conf.TargetPath);
    if(!Directory.Exists(targetPathAbsolutePath))
    Directory.CreateDirectory(targetPathAbsolutePath);
    if(ct.IsCancellationRequested)
    return false;
    if(this.Conf.OnlyRewritePlaylist==false)
    {
     // Each entry has its own try, so one failed file ends the loop only when IgnoreErrors is
     // false.
     for(var i=0;i<this.Entries.Count;i++)
     {      
      try
      {
       if(ct.IsCancellationRequested)
       return false;      
       m3U = this.Entries[i];
       this.CopySynchronizationContext.Send((Object object_) => {
        this.view.ScrollGridIntoView(m3U);
       }, null);
       // Entries flagged while reading are left out of SizeInBytes and are never copied.
       if(m3U.HasErrors)
       {
        this.CopySynchronizationContext.Send((Object object_) => {
         m3U.State = States.Errors;
        }, null);
        continue;// meghibásat nem másolunk      
       }
       // A playlist name starting with two backslashes is a UNC path that the new playlist refers
       // to directly, so nothing is copied; the entry still counts toward progress so that the
       // total can be reached.
       if(!String.IsNullOrEmpty(m3U.TargetPlaylistName) && m3U.TargetPlaylistName.StartsWith(@"\\"))
       {
        this.CopySynchronizationContext.Send((Object object_) => {
         m3U.SizeCopiedInBytes = m3U.SizeInBytes;
         this.SizeCopiedInBytes = this.SizeCopiedInBytes + m3U.SizeInBytes;
         m3U.State = States.Copied;
        }, null);
        continue;
       }
       // ha kell hozzunk létre struktúrát
       if(String.IsNullOrEmpty(m3U.TargetPath))
       {
        this.CopySynchronizationContext.Send((Object object_) => {
         m3U.SizeCopiedInBytes = m3U.SizeInBytes;
         this.SizeCopiedInBytes = this.SizeCopiedInBytes + m3U.SizeInBytes;
         m3U.State = States.Errors;
        }, null);
        continue;        
       }
       CopySynchronizationContext.Send((Object object_) => {
        m3U.State = States.Processing;
        this.view.SelectGridIndex(i);
       }, null);
       // TargetPath can be relative when Conf.TargetPath starts with a dot, so it is resolved
       // against the output playlist's folder again here.
       var targetPath = ConvertToAbsolutePath(m3ufileDirNameAbsolutePath,m3U.TargetPath);
       if(!Directory.Exists(Path.GetDirectoryName(targetPath)))
       Directory.CreateDirectory(Path.GetDirectoryName(targetPath));          
       // Deleting first is needed for both paths below: creating a hard link fails when the target
       // name already exists, and File.OpenWrite does not truncate, so a longer old file would
       // keep its trailing bytes.
       if(File.Exists(targetPath))
       File.Delete(targetPath);
       // Hardlinked has three states: true means link, false means copy, null means linking is
       // impossible. A failed link sets it to null, so the copy block below runs as a fallback for
       // the same entry.
       if(m3U.Hardlinked==true)
       {          
        log.Info(String.Format(Properties.Resources.Hardlinking,m3U.Name));
        if(OS.CreateHardLink(targetPath,m3U.MP3UFilename,IntPtr.Zero)==false)
        {
         // The Win32 error is read right after the failed call, before any other call can replace
         // it.
         string errorMessage = new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message;
         this.CopySynchronizationContext.Send((Object object_) => {
          m3U.Hardlinked = null;
          m3U.AddError("Hardlinked",errorMessage);
          this.AddError("Hardlinked",errorMessage);
          this.OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
         }, null);
        }
        else
        {
         CopySynchronizationContext.Send((Object object_) => {
          m3U.SizeCopiedInBytes = m3U.SizeInBytes;
          this.SizeCopiedInBytes = this.SizeCopiedInBytes + m3U.SizeInBytes;
          m3U.State = States.Copied;
         }, null);
        }
       }
       if(m3U.Hardlinked!=true)
       {
        using(var inputStream = File.OpenRead(m3U.MP3UFilename))
        using(var outputStream = File.OpenWrite(targetPath))
        {
         var read=0;         
         var buffer = new byte[blocksize];
         CopySynchronizationContext.Send((Object object_) => {
          m3U.SizeCopiedInBytes = 0;
         }, null);
         log.Info(String.Format(Properties.Resources.Copying,m3U.Name));
         // For a 20000-byte file the reads return 8196, 8196 and 3608 bytes, then 0, which ends
         // the loop.
         while((read = inputStream.Read(buffer,0,blocksize)) > 0)
         {
           outputStream.Write(buffer,0,read);
           CopySynchronizationContext.Send((Object object_) => {
            m3U.SizeCopiedInBytes = m3U.SizeCopiedInBytes + read;
            this.SizeCopiedInBytes = this.SizeCopiedInBytes + read;
           }, null);
           // Cancellation is checked after each block. Returning here leaves a partial target
           // file, skips SavePlaylist and still runs the finally block.
           if(ct.IsCancellationRequested)
           return false;
         }
         CopySynchronizationContext.Send((Object object_) => {
          // A failed hard link no longer counts against an entry that is copied now.
          m3U.RemoveError("Hardlinked");
          m3U.State = States.Copied;
         }, null);
        }
       }
      }
      catch(Exception e)
      {
       log.Error("Copy",e);
       this.CopySynchronizationContext.Send((Object object_) => {
        m3U.State = States.Errors;
        m3U.AddError("Copy",e.ToString());
        this.AddError("Copy",e.ToString());
        this.OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
       }, null);
       if(this.Conf.IgnoreErrors==false)
       break;// aztán nem csinálunk semmit
      }
     }// for   
    }
    else
    {
     // csak m3û módosítás van csak kiszedegetjük a file neveket       
     for(var i=0;i<this.Entries.Count;i++)
     {
      if(ct.IsCancellationRequested)
      return false;
      // In rewrite-only mode every entry is marked copied without checking its errors;
      // SavePlaylist still leaves out those that have errors.
      m3U = this.Entries[i];
      this.CopySynchronizationContext.Send((Object object_) => {
       m3U.State = States.Copied;//nincs hová másolni
      }, null);     
     }
    }
    // Reached only when no cancellation caused an early return, in either branch.
    SavePlaylist();
   }
   catch(Exception e)
   {
    log.Error("Copy",e);
    this.CopySynchronizationContext.Send((Object object_) => {
     this.AddError("Copy",e.ToString());
     this.OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
    }, null);    
    retval = false;
   }
   finally
   {
    // Runs on every exit, so the status returns to idle after cancellation too.
    this.CopySynchronizationContext.Send((Object @object) => {
     Status = "StatusIdle";
    }, null);
   }
   return retval;
  }// Copy
  /// <summary>
  /// With wait true the read runs on the calling thread and has finished on return; otherwise it
  /// only starts. Returns false when the configuration fails validation, in which case Entries is
  /// left as it was.
  /// </summary>
  public bool ReadPlaylistAsync(bool wait=false)
  {
   try
   {
    // Serializes overlapping reload requests so that only one replaces the task, token source and
    // context fields at a time.
    lock(this)
    {
     M3Us.Instance.Conf.ClearErrors();
     M3Us.Instance.Conf.Validate();
     M3Us.Instance.OnPropertyChanged(new PropertyChangedEventArgs("Conf"));
     if(M3Us.Instance.Conf.HasErrors)
     {
      log.Debug("Configuration has errors. Don't reload playlist.");
      return false;// ne próbáljuk meg csak hiba esetén olvasni akár többször is
     }
     // Remembers the current grid row so that ReadPlaylist can select the same file again after a
     // plain reload.
     M3U selectedEntry = this.view.SelectedGridEntry();
     if(selectedEntry!=null)
     this.SelectedEntry = selectedEntry;
     Status = Properties.Resources.StatusReadingPlaylist;
     if (this.ReadPlaylistCancellationTokenSource == null)
     {
      log.Debug("ReadPlaylistAsync: CancellationTokenSource is null skiping ReadPlaylistAsyncStop");
     }
     else
     {
      log.Debug("ReadPlaylistAsync: calling ReadPlaylistAsyncStop");
      // The previous read is stopped before its task and token source are replaced.
      this.ReadPlaylistAsyncStop(this.ReadPlaylistCancellationTokenSource.Token);
     }
     this.ReadPlaylistSynchronizationContext = SynchronizationContext.Current;
     this.ReadPlaylistCancellationTokenSource = new System.Threading.CancellationTokenSource();
     var token = this.ReadPlaylistCancellationTokenSource.Token;
     // Creating the task with the token means a cancel before Start leaves it Canceled without
     // running ReadPlaylist.
     this.ReadPlaylistTask = new Task<bool>(() => this.ReadPlaylist(token),token);
     // thread végén állítjuk a statust töröljük
     this.ReadPlaylistTask.ContinueWith
     (
      t =>
      {
       log.Debug(string.Format("ReadPlaylistAsync in ContinueWith for thread with ID {0} and status {1}.", t.Id,t.Status.ToString()));
       this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
        Status = "";
       }, null);
       this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
        Conf.MP3UFilenameChanged = false;
       }, null);
      }
     );
     // ReadPlaylistTask.Wait(); vagy ReadPlaylistTask.RunSynchronously() blokkolja a ReadPlaylist threadet és 
     // a context.Send miatt laggol. Csak start után megvárjuk amíg modalist raknak rá
     this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
      Status = "StatusReadingPlaylist";
     }, null);
     if(wait)
     {
      log.Debug(string.Format("ReadPlaylistAsync: Running ReadPlaylistTask synchronously id is {0}.",ReadPlaylistTask.Id));
      this.ReadPlaylistTask.RunSynchronously();
     }
     else
     {
      log.Debug(string.Format("ReadPlaylistAsync: Running ReadPlaylistTask id is {0}.",ReadPlaylistTask.Id));
      this.ReadPlaylistTask.Start();
     }
     return true;
    }
   }
   catch(Exception e)
   {
    log.Error("ReadPlaylistAsync",e);
    this.AddError("ReadPlaylistAsync",e.ToString());
    OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
   }
   return false;
  }
  /// <summary>
  /// Polls every 500 ms while the task is still queued, then cancels and waits on it if it is
  /// running or pending. Returns true in all cases, and failures are recorded as errors.
  /// </summary>
  public bool ReadPlaylistAsyncStop(CancellationToken token)
  {
   try
   {
    if(this.ReadPlaylistTask!=null)
    {
     int tmpId = this.ReadPlaylistTask.Id;
     log.Debug(string.Format("ReadPlaylistAsyncStop current ReadPlaylistTask has id {0} and status {1}.",tmpId,this.ReadPlaylistTask.Status.ToString()));
     if(this.ReadPlaylistTask.Status==TaskStatus.WaitingToRun)
     {
      while(this.ReadPlaylistTask.Status==TaskStatus.WaitingToRun)
      {
       log.Debug(string.Format("ReadPlaylistAsyncStop there is a not started ReadPlaylistTask with id {0}. Sleeping.",tmpId));
       Thread.Sleep(500);
      }
      log.Debug(string.Format("ReadPlaylistAsyncStop there is a not started ReadPlaylistTask with id {0} is running.",tmpId));
     }
     if(this.ReadPlaylistTask.Status==TaskStatus.Running|| this.ReadPlaylistTask.Status==TaskStatus.WaitingForActivation || this.ReadPlaylistTask.Status==TaskStatus.WaitingForChildrenToComplete)
     {
      log.Debug(string.Format("ReadPlaylistAsyncStop there is a running ReadPlaylistTask with id {0}. Canceling and waiting.",tmpId));
      this.ReadPlaylistCancellationTokenSource.Cancel();
      // Waiting also ends early if the given token is canceled, in which case the exception is
      // recorded by the catch below.
      this.ReadPlaylistTask.Wait(token);
      log.Debug(string.Format("ReadPlaylistAsyncStop ReadPlaylistTask with id {0} returned control.",tmpId));
     }
     else
     log.Debug(string.Format("ReadPlaylistAsyncStop thee ReadPlaylistTask with id {0} is not running or waiting. Nothing to cancel.",tmpId));
    }
    else log.Debug(string.Format("ReadPlaylistAsyncStop ReadPlaylistTask is null. Nothing todo."));
   }
   catch(Exception e)
   {
    log.Error("ReadPlaylistAsyncStop",e);
    this.AddError("ReadPlaylistAsyncStop",e.ToString());
    OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
   }
   return true;
  }
  /// <summary>
  /// Returns at once if the read has already ended or no read task exists; otherwise it blocks
  /// until the read ends or the token is canceled. Errors go through the copy context, so it is
  /// meant to be called from Copy.
  /// </summary>
  public bool ReadPlaylistWait(CancellationToken token)
  {
   bool retval = true;
   try
   {
    if(this.ReadPlaylistTask!=null)
    {
     var tmpId = this.ReadPlaylistTask.Id;
     log.Debug(string.Format("ReadPlaylistWait current ReadPlaylistTask has id {0} and status {1}.",tmpId,this.ReadPlaylistTask.Status.ToString()));
     if(this.ReadPlaylistTask.Status==TaskStatus.Canceled || this.ReadPlaylistTask.Status==TaskStatus.Faulted || this.ReadPlaylistTask.Status==TaskStatus.RanToCompletion)
     {
      return true;
     }
     else
     this.ReadPlaylistTask.Wait(token);
     return true;
    }
   }
   catch(Exception e)
   {
    log.Error("ReadPlaylistWait",e);
    this.CopySynchronizationContext.Send((Object @object) => {
     this.AddError("ReadPlaylistWait",e.ToString());
     this.OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
    }, null);
    retval = false;
   }
   return retval;
  }

  // ct.ThrowIfCancellationRequested(); taskokban ki kell dobni az OperationCanceledException kivételt false return helyett
  // ct.Wait(ct.Token); vagyis ha lesz leállítás akkor the a ct feladatot csinálja
  // ct.ContinueWith taszkokban az ott megírt másik thread fut le ha a jelenlegit leállítják
  // ct.IsCancellationRequested() nem bizonyos hogy mikor áll le úgyhogy ott teszünk egy return false-ot
  public bool ReadPlaylist(CancellationToken ct)
  {
   bool retval = true;
   int lineNumber=0;
   StreamReader stream=null;
   if(ct.IsCancellationRequested)
   {
    log.Info("ReadPlaylist canceled"); 
    return false;
   }
   // Entries and totals are cleared on the UI thread before the configuration check, so a rejected
   // configuration leaves an empty list.
   this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
    this.Entries.Clear();
    this.ClearErrors();
    OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
    this.SizeInBytes = 0;
    this.SizeCopiedInBytes = 0;
   }, null);
   if(this.Conf.HasErrors)
   {
    return false;// ne próbáljuk meg csak hiba esetén olvasni akár többször is
   }
   try
   {
    if(String.IsNullOrEmpty(this.Conf.MP3UFilename) || !File.Exists(this.Conf.MP3UFilename))
    {
     log.Error(Properties.Resources.InputFileDoesNotExist);
     this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
      this.Conf.AddError("MP3UFilename",Properties.Resources.InputFileDoesNotExist);
     }, null);
     this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
      Instance.OnPropertyChanged(new PropertyChangedEventArgs("MP3UFilename"));
     }, null);
     return false;// ne próbáljuk meg csak hiba esetén olvasni akár többször is
    }
    // A .m3u8 file is opened as UTF-8 after being resolved against the assembly folder; any other
    // extension is read as Windows-1252, using the configured path as given.
    if(Path.GetExtension(this.Conf.MP3UFilename).ToLower()==".m3u8")
    {
     stream =  File.OpenText(ConvertToAbsolutePath(OS.AssemblyDirectory,this.Conf.MP3UFilename));
    }
    else
    {
     // microsoft hülyeség kell a 1252 hogy ISO legyen nem pedig utf-8
     stream = new System.IO.StreamReader(new FileStream(this.Conf.MP3UFilename, FileMode.Open), Encoding.GetEncoding(1252));
     //.NET problem : streamreader has boolean detectEncodingFromByteOrderMarks parameter but when false does nothing
     //If it is true it tries to ho some nasty errors and us .m3u not m3u8 so true should do nothing but it does harm
    }
    using (stream)
    {
     // EXTM3U első sora
     var tmpString = stream.ReadLine();
     lineNumber++;
     // The header compare ignores case but needs the exact text, so trailing spaces fail it. With
     // IgnoreErrors the first line is consumed anyway and parsing starts with the next line.
     if(String.IsNullOrEmpty(tmpString) || String.Compare(tmpString,"#EXTM3U",true)!=0)
     {
      log.Error(Properties.Resources.ExpectedEXTM3U);
      this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
       this.Conf.AddError("MP3UFilename",Properties.Resources.ExpectedEXTM3U);
      }, null);
      if(this.Conf.IgnoreErrors==false)
      return false;
     }
     while((tmpString = stream.ReadLine())!=null)
     {
      // A blank line between entries is skipped.
      if(tmpString==String.Empty)
      {
       lineNumber++;
       continue;
      }
      // ha csak egy entry man van akkor jelöljük ki
      if(this.Entries.Count==1)
      this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
       view.SelectGridIndex(0);
      }, null);
      // The exception thrown here is caught by the OperationCanceledException handler at the end
      // of this method, which only logs it; the final size sum and reselection are skipped.
      if(ct.IsCancellationRequested)
      {
       log.Info("ReadPlaylist canceled"); 
       ct.ThrowIfCancellationRequested();// Wait miatt kell feldobni az OperationCanceledException-t 
       return false;// ha nem cancel-t csinálunk akkor ReadplaylistWait után be kell fejezni
      }
      lineNumber++;// else esetén is kell egy legyen inkrementálva
      var m3U = new M3U();
      // EXTINF
      if(!tmpString.StartsWith("#EXTINF"))
      {
       log.Error(String.Format(Properties.Resources.ExpectedEXTINF,lineNumber));      
       this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
        m3U.AddError("MP3UFilename",String.Format(Properties.Resources.ExpectedEXTINF,lineNumber));
       }, null); 
       if(this.Conf.IgnoreErrors==false)
       break;
       stream.ReadLine();// átlépjük aztán előre olvasunk és continuezzük azt a feltételezéssel hogy van egy az alatti sor
       lineNumber++;
       this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
        Entries.Add(m3U);
       }, null);
      }
      else
      {
       // "#EXTINF:215,Artist - Title" gives colon 7 and comma 11, so "215" is parsed into Length
       // 215 and the name becomes "Artist - Title". A non-number gives -1, and a line with no
       // colon before the comma keeps the default Length.
       var colonIndex = tmpString.IndexOf(':');
       var commaIndex = tmpString.IndexOf(',');
       if(colonIndex>0 && commaIndex>0 && colonIndex < commaIndex)
       {
        var temp=0;
        if(Int32.TryParse(tmpString.Substring(colonIndex+1,commaIndex-colonIndex-1).Trim(), out temp))
        {
         m3U.Length = temp;
        }
        else
        m3U.Length = -1;
       }
       if(commaIndex <= 0)
       {
        // name vessző utáni részben van
        log.Error(String.Format(Properties.Resources.NoNameFound,lineNumber));      
        this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
         m3U.AddError("Name",String.Format(Properties.Resources.NoNameFound,lineNumber));
        }, null); 
        if(this.Conf.IgnoreErrors==false)
        break;
        stream.ReadLine();// átlépjük aztán előre olvasunk és continuezzük azt a feltételezéssel hogy van egy az alatti sor
        lineNumber++;
        this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
         Entries.Add(m3U);
        }, null);
       }
       else
       {
        // name vessző utáni részben van
        if(tmpString!=null && tmpString.Length>=commaIndex+1)
        m3U.Name = tmpString.Substring(commaIndex+1);
        else
        m3U.Name="Unamed";
        // következő sor a file 
        tmpString = stream.ReadLine();
        lineNumber++;
        if(String.IsNullOrEmpty(tmpString))
        {
         log.Error(String.Format(Properties.Resources.NoMP3UFilename,lineNumber));
         m3U.AddError("MP3UFilename",String.Format(Properties.Resources.NoMP3UFilename,lineNumber));
         if(this.Conf.IgnoreErrors==false)
         break;
         this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
          Entries.Add(m3U);
         }, null);
        }
        else
        {
         // abszolút és realtív útvonal megoldása
         m3U.MP3UFilename = tmpString;
         // UNC sources are written to the new playlist unchanged, with no existence check and no
         // TargetPath, so Copy skips them.
         if(this.Shares.IsUNC(m3U.MP3UFilename) || this.Shares.IsUNCAdmin(m3U.MP3UFilename))
         m3U.TargetPlaylistName = m3U.MP3UFilename;
         else
         {
          // A relative path here is checked against the process working directory.
          if(!File.Exists(tmpString))
          {
           log.Error(String.Format(Properties.Resources.InputFileDoesNotExist,lineNumber));
           m3U.AddError("MP3UFilename",String.Format(Properties.Resources.InputFileDoesNotExist,lineNumber));
           if(this.Conf.IgnoreErrors==false)
           break;// nem ignore esetén teljesen kilucoljuk...
           this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
            Entries.Add(m3U);// de ha ignore esetén szeretnénk annyit még látnánk
           }, null);
           continue;// ez innentõl már nem ignorálható 
          }
          if(!this.TranslateSourcePath2TargetPath(m3U))
          {
           log.Error(String.Format(Properties.Resources.TranslateSourcePath2TargetPathFailed,lineNumber,m3U.MP3UFilename,this.Conf.TargetPath));
           this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
            m3U.AddError("MP3UFilename",String.Format(Properties.Resources.TranslateSourcePath2TargetPathFailed,lineNumber,m3U.MP3UFilename,this.Conf.TargetPath));
           }, null);
           if(this.Conf.IgnoreErrors==false)
           break;
           this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
            Entries.Add(m3U);
           }, null);
           continue;
          }
          // A null Hardlinked value means linking is impossible for this pair; otherwise
          // Conf.Hardlink chooses between linking and copying.
          if(!OS.CanHardLink(m3U.MP3UFilename,m3U.TargetPath))
           m3U.Hardlinked=null;
          else
          {
           if(this.Conf.Hardlink)
            m3U.Hardlinked = true;
           else
            m3U.Hardlinked = false;
          }
         }
         this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
          Entries.Add(m3U);
         }, null);
        }
       }
      }
     }// while
    }// using
    // Only error-free entries count toward the total, matching what Copy will process.
    long sum=0;
    this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
     foreach(var entry in Entries)
     {
      if(entry.HasErrors==false)
      sum = sum + entry.SizeInBytes;
     }
     this.SizeInBytes = sum;
    }, null);
    // beolvastuk a mingyet
    this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
     Status = "";
    }, null);
    this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
     if (Entries!=null && Entries.Count > 0)
     {
      if(this.Conf.MP3UFilenameChanged)
      {
       // ha újra betöltöttük mert új file, akkor a nulladikat húzzuk
       if(Entries!=null && Entries.Count>=1)
       {
        this.view.SelectGridEntry(Entries[0]);
        this.view.ScrollGridIntoView(Entries[0]);
       }
      }
      else
      {
       // ha normál betöltés van akkor megpróbáljuk visszadobni a row-t a korábbira
       if (this.SelectedEntry != null)
        {
         M3U m3u = null;
         // Entries are matched by source path; with duplicate paths the first match is selected.
         m3u = Entries.Where(m => m.MP3UFilename == this.SelectedEntry.MP3UFilename).FirstOrDefault();
         if(m3u!=null)
         {
          this.view.SelectGridEntry(m3u);
          this.view.ScrollGridIntoView(m3u);
         }
        }
      }
     }// Entries!=null
    }, null);
   }
   catch(System.OperationCanceledException e)
   {
    log.Info(string.Format(Properties.Resources.ReadplaylistException,e,this.Conf.MP3UFilename,lineNumber));
   }
   catch(Exception e)
   {
    log.Error(string.Format(Properties.Resources.ReadplaylistException,e,this.Conf.MP3UFilename,lineNumber));
    this.ReadPlaylistSynchronizationContext.Send((Object @object) => {
     this.AddError("MP3UFilename",string.Format(Properties.Resources.ReadplaylistException,e.ToString(),this.Conf.MP3UFilename,lineNumber));
     OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
    }, null);
    retval = false;
   }
   return retval;
  }// ReadPlaylist
  /// <summary>
  /// Overwrites the output file, writing the header and then only entries that have no errors and
  /// have both a source and a target name. A .m3u8 name gets UTF-8, which StreamWriter starts with
  /// a byte order mark; any other name gets Windows-1252. Errors go through the copy context, and
  /// the result is true in every case.
  /// </summary>
  public bool SavePlaylist()
  {
   bool retvalue = true;
   try
   {
    // save m3u
    // A bare file name has no folder to create.
    if(!String.IsNullOrEmpty(Path.GetDirectoryName(this.Conf.MP3UFilenameOut)) && !Directory.Exists(Path.GetDirectoryName(this.Conf.MP3UFilenameOut)))
    Directory.CreateDirectory(Path.GetDirectoryName(this.Conf.MP3UFilenameOut));
    using(var outputStream = this.Conf.MP3UFilenameOut.ToLower().EndsWith(".m3u8") ? 
  new StreamWriter(new FileStream(this.Conf.MP3UFilenameOut, FileMode.Create), Encoding.UTF8) :
  new StreamWriter(new FileStream(this.Conf.MP3UFilenameOut, FileMode.Create), Encoding.GetEncoding(1252)))
    {
     outputStream.WriteLine("#EXTM3U");
     foreach(M3U m3U in this.Entries)
     {
      if(m3U.HasErrors==false && !String.IsNullOrEmpty(m3U.MP3UFilename) && !String.IsNullOrEmpty(m3U.TargetPlaylistName) )
      {
       outputStream.Write("#EXTINF:");
       // Written as a number, so an unparsable source length appears as -1.
       outputStream.Write(m3U.Length);
       outputStream.Write(",");
       outputStream.WriteLine(m3U.Name);
       outputStream.WriteLine(m3U.TargetPlaylistName);
      }
     }
    }
   }
   catch(Exception e)
   {
    log.Error(string.Format(Properties.Resources.SavePlaylistException,e.ToString(),this.Conf.MP3UFilenameOut));
    this.CopySynchronizationContext.Send((Object @object) => {
     this.AddError("ErrorWhileCopying",e.ToString());
     this.Conf.AddError("MP3UFilenameOut",string.Format(Properties.Resources.SavePlaylistException,e.ToString(),this.Conf.MP3UFilenameOut));
     OnPropertyChanged(new PropertyChangedEventArgs("Errors"));
     OnPropertyChanged(new PropertyChangedEventArgs("Conf"));
    }, null);
   }
   return retvalue;
  }
  // relativizálás teljes helyettesítés kell
  public string ConvertToRelativePath(string sourceDir,string targetDir)
  {
   // ha nincs egyezés a két piciben az a probléma hogy nem tudjuk kezelni
   // ilyenkor visszadjuk a targetet ami abszolut elérési út lesz
   if(sourceDir.Length>=3 && targetDir.Length>=3 && sourceDir[1]==':' && targetDir[1]==':' && Char.ToUpper(sourceDir[0])!=Char.ToUpper(targetDir[0]))
   {
    return targetDir;
   }
   // Segments are compared without regard to case, starting at the second one, so the drive
   // segment never counts toward sameCount.
   var targetDirArray = targetDir.Split(new Char[]{Path.DirectorySeparatorChar},StringSplitOptions.RemoveEmptyEntries);
   var sourceDirArray = sourceDir.Split(new Char[]{Path.DirectorySeparatorChar},StringSplitOptions.RemoveEmptyEntries);
   var sameCount= 0;
   for(var i=1;i<targetDirArray.Length && i < sourceDirArray.Length;i++)
   {
    if(String.Compare(targetDirArray[i],sourceDirArray[i],true)!=0)
    break;
    sameCount++;
   }
   var builder = new StringBuilder();
   // elsõ eset ha scoure minden része ugyanaz akkor csak a target többi részét kell hozzáfüzni
   if(sameCount+1==sourceDirArray.Length)
   builder.Append(".");
   else
   {
    // else elõbb felfele mászunk
    for(var i=sameCount+1;i<sourceDirArray.Length;i++)
    {
     builder.Append("..");
     if(i!=sourceDirArray.Length-1)
     builder.Append("" + Path.DirectorySeparatorChar);
    }
   }
   // elmasmá a target maradék részei mehetnek
   for(var i=sameCount+1;i<targetDirArray.Length;i++)
   {
    if(i==sameCount+1)
    builder.Append("" + Path.DirectorySeparatorChar);
    builder.Append(targetDirArray[i]);
    if(i!=targetDirArray.Length-1)
    builder.Append("" + Path.DirectorySeparatorChar);
   }
   return builder.ToString();
  }
  // target elérési út,fileName meghány és visszaadja absolutePath(teljes),filename abszolut path-el
  public string ConvertToAbsolutePath(string absolutePath,string relativePath)
  {
   if(String.IsNullOrEmpty(absolutePath))
   {
    log.Error(Properties.Resources.FirstParamNeedsValue);
    throw new ArgumentException(Properties.Resources.FirstParamNeedsValue);
   }
   if(String.IsNullOrEmpty(absolutePath))
   {
    log.Error(Properties.Resources.SecondParamNeedsValue);
    throw new ArgumentException(Properties.Resources.SecondParamNeedsValue);
   }
   if(Path.IsPathRooted(relativePath))
   return relativePath;
   if(!Path.IsPathRooted(absolutePath))
   {
    log.Error(Properties.Resources.FirstParamMustBeAbsolutePath);
    throw new ArgumentException(Properties.Resources.FirstParamMustBeAbsolutePath);
   }
   // könneystiójból jön úgyhogy nem kell konvertálgatni
   if(this.Shares.IsUNC(relativePath) || this.Shares.IsUNCAdmin(relativePath))
   return relativePath;
   var absolutePathArray = absolutePath.Split(new Char[]{Path.DirectorySeparatorChar},StringSplitOptions.RemoveEmptyEntries);
   var relativePathArray = relativePath.Split(new Char[]{Path.DirectorySeparatorChar},StringSplitOptions.RemoveEmptyEntries);
   var upCount= 0;
   var relativeToAbsolutePathIndex = 0;
   // Only the leading run of ".." segments is folded in. A "." ends that run, later "." segments
   // are dropped, and later ".." segments are kept as written.
   for(var i=0;i<relativePathArray.Length;i++)
   {
    if(relativePathArray[i]=="..")
    {
     upCount++;
     relativeToAbsolutePathIndex++;
    }
    else
    {
     if(relativePathArray[i]==".")
     relativeToAbsolutePathIndex++;
     break;
    }
   }
   var builder = new StringBuilder();
   // hozzáfülsszük az absulút hely kijavított részét
   for(var i=0;i<absolutePathArray.Length-upCount;i++)
   {
    builder.Append(absolutePathArray[i]);
    builder.Append(Path.DirectorySeparatorChar);
   }
   // és filename-t is bele a relatív -> módban
   for(var i=relativeToAbsolutePathIndex;i<relativePathArray.Length;i++)
   {
    if(relativePathArray[i]!=".")
    {
     builder.Append(relativePathArray[i]);
     if(i!=relativePathArray.Length-1)
     builder.Append(Path.DirectorySeparatorChar);
    }
   }
   return builder.ToString();
  }
  /// <summary>
  /// Only paths starting with a dot count as relative here; "Music\a.mp3" does not.
  /// </summary>
  public bool IsRelativePath(string path)
  {
   if(String.IsNullOrEmpty(path))
   return false;
   if(path.StartsWith("."))
   return true;
   return false;
  }
  /// <summary>
  /// Fills TargetPath (where Copy writes) and TargetPlaylistName (what the new playlist lists). The
  /// first rule that sets a playlist name wins: UNC source, UNC conversion, administrative share,
  /// flatten, drive removal, then the fallback. A null TargetPath means nothing is copied.
  /// </summary>
  public bool TranslateSourcePath2TargetPath(M3U m3u)
  {
   if(m3u.HasErrors)
   return false;
   if(m3u==null)
   {
    log.Error(Properties.Resources.TranslateSourcePathEmptySource);
    m3u.AddError("MP3UFilename",Properties.Resources.TranslateSourcePathEmptySource);
    return false;
   }
   // elsõ esetben csak hozzá kell fûzni a target path-hoz a fileName-t
   if(String.IsNullOrEmpty(m3u.MP3UFilename))
   {
    log.Error(Properties.Resources.TranslateSourcePathEmptySource);
    m3u.AddError("MP3UFilename",Properties.Resources.TranslateSourcePathEmptySource);
    return false;
   }
   if(this.Shares.IsUNC(m3u.MP3UFilename))
   {
    m3u.TargetPath=null;
    m3u.TargetPlaylistName = m3u.MP3UFilename;
    return true;
   }
   if(this.Shares.IsUNCAdmin(m3u.MP3UFilename))
   {
    m3u.TargetPath=null;
    m3u.TargetPlaylistName = m3u.MP3UFilename;
    return true;
   }
   if(String.IsNullOrEmpty(m3u.TargetPlaylistName) && Conf.UseUNCPaths)
   {
    var uncPath = this.Shares.PathToUnc(m3u.MP3UFilename);
    if(!String.IsNullOrEmpty(uncPath))
   {
     m3u.TargetPath=null;
     m3u.TargetPlaylistName = uncPath;
    }
   }
   if(String.IsNullOrEmpty(m3u.TargetPlaylistName) && Conf.UseAdministrativeShares)
   {
    var uncAdminPath = this.Shares.PathToUncAdmin(m3u.MP3UFilename);
    if(Conf.UseAdministrativeShares)
    {
     m3u.TargetPath=null;
     m3u.TargetPlaylistName = uncAdminPath;
    }
   }
   // megprobaljuk abszolutra atkonvertalni a path-okat hogy ne problemazzanak
   var m3ufileDirNameAbsolutePath = ConvertToAbsolutePath(OS.AssemblyDirectory,Path.GetDirectoryName(this.Conf.MP3UFilenameOut));
   var targetPathAbsolutePath = ConvertToAbsolutePath(m3ufileDirNameAbsolutePath,this.Conf.TargetPath);
   var filenameAbsolutePath = ConvertToAbsolutePath(m3ufileDirNameAbsolutePath,m3u.MP3UFilename);
   // Flatten puts every file directly in the target folder: "C:\Music\a.mp3" under "D:\Out"
   // becomes "D:\Out\a.mp3", so sources that share a file name get the same target.
   if(String.IsNullOrEmpty(m3u.TargetPlaylistName) && !Conf.OnlyRewritePlaylist && Conf.Flatten)
   {
    // ha appendezni kell akkor csak hozzáfûjjük a 
    m3u.TargetPlaylistName = targetPathAbsolutePath + Path.DirectorySeparatorChar + Path.GetFileName(filenameAbsolutePath);
    m3u.TargetPath = m3u.TargetPlaylistName;
   }
   else if(String.IsNullOrEmpty(m3u.TargetPlaylistName) && !Conf.OnlyRewritePlaylist && Conf.RemoveDrives && m3u.MP3UFilename.Length>=3 && m3u.MP3UFilename[1]==':')
   {
    m3u.TargetPath = targetPathAbsolutePath;// c:
    m3u.TargetPath += m3u.MP3UFilename.Substring(2);
    m3u.TargetPlaylistName = m3u.TargetPath;
   }
   if(String.IsNullOrEmpty(m3u.TargetPlaylistName))
   {
    // utolsó
    if(Conf.OnlyRewritePlaylist)
    {
     m3u.TargetPlaylistName = m3u.MP3UFilename;
     m3u.TargetPath=null;
    }
    else if(m3u.MP3UFilename.Length>=2 && m3u.MP3UFilename[1]==':')
    {
     m3u.TargetPath = targetPathAbsolutePath + Path.DirectorySeparatorChar + m3u.MP3UFilename[0] + m3u.MP3UFilename.Substring(2);
     m3u.TargetPlaylistName = m3u.TargetPath;
    }
    else
    {
     m3u.AddError("MP3UFilename",String.Format(Properties.Resources.TranslateSourcePathIllegalEntry,m3u.Name,m3u.MP3UFilename));
     log.Error(String.Format(Properties.Resources.TranslateSourcePathIllegalEntry,m3u.Name,m3u.MP3UFilename));
     return false;
    }
   }
   // UNC names stay absolute; all other names become relative to the output playlist's folder.
   if(this.Conf.RelativePaths && !this.Shares.IsUNC(m3u.TargetPlaylistName) && !this.Shares.IsUNCAdmin(m3u.TargetPlaylistName))
   m3u.TargetPlaylistName = ConvertToRelativePath(m3ufileDirNameAbsolutePath,m3u.TargetPlaylistName);
   // ha úgy akarjuk relatív helyet csinálni a célhelyre
   if(IsRelativePath(this.Conf.TargetPath) && !this.Conf.OnlyRewritePlaylist)
   m3u.TargetPath = ConvertToRelativePath(m3ufileDirNameAbsolutePath,m3u.TargetPath);
   return true;
  }
  #endregion

  #region static java bean methods
  #endregion 
  #endregion

  #region protected selectedEntry
  /// <summary>
  /// Set by ReadPlaylistAsync from the grid and read at the end of ReadPlaylist to restore the
  /// selection.
  /// </summary>
  protected M3U SelectedEntry { get; set; }
  #endregion
  #region helpers
  /// <summary>
  /// One logger shared by every instance, named after this class.
  /// </summary>
  protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  #endregion
 }
}
