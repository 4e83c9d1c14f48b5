/*
 * Two lazily created singletons support an update process. CacheCleaner wipes the Unity WebPlayer
 * cache under each subdirectory of the users folder, plus the cache and localization folders under
 * the root path. It also queues obsolete paths so that deleteObsoletePaths can remove them in one
 * pass. CourierPercentageProgress mirrors progress into an "UpdaterState" environment variable and
 * a progress bar, and only destroys that variable when Cerberus.MutedExecution() is true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Deletes all the files inside the cache and localization directories of the repository.
/// We  also delete all the files from the users WebPlayer cache. This means all the downloaded files are deleted.
/// </summary>

public class CacheCleaner
{
  private FileManagerFacade filemanager;
  private RepositoryStructure repositoryStructure;
  private string cache = "cache";
  private string localization = "localization";
  private string[] users;
  private string root;
  private string repository;

  /// <summary>
  /// Filled by addObsoletePath and emptied by deleteObsoletePaths or clearfilestodelete.
  /// </summary>
  private List<string> ObsoleteFiles= new List<string>();
  private ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
  
  private static CacheCleaner instance = null;
  private CacheCleaner()
  {
    filemanager = FileManagerFacade.Instance;
    repositoryStructure = RepositoryStructure.Instance;
    root=repositoryStructure.GetRootPath(false);
    // The second argument picks the repository path, whose prefix addObsoletePath swaps for root.
    repository=repositoryStructure.GetRootPath(false, true);
  }
  
  /// <summary>
  /// Gets the singleton instance.
  /// </summary>
  /// <value>The instance.</value>
  public static CacheCleaner Instance
  {
    get
    {
      if (instance == null)
      {
        instance = new CacheCleaner();
      }
      return instance;
    }
  }

  public void clean(){
    users=FileManagerFacade.Instance.ObtainSubDirectories("C:\\USers");
    foreach(string user in users){
      // A failed deletion is logged for that user and the loop continues, so the cache and
      // localization cleanup still runs.
      if(!filemanager.DeleteDirectory(user+"\\AppData\\LocalLow\\Unity\\WebPlayer\\Cache")){
        SMKDebug.Log("Cleaner ERROR: cannot clean "+user+"\\AppData\\LocalLow\\Unity\\WebPlayer\\Cache");
      }
    }
    filemanager.deleteFilesInaDirectory(root,cache);
    filemanager.deleteFilesInaDirectory(root,localization);
  }

  public void addObsoletePath(string path)
  {
    // Each path is queued in its root form and as given; if it lacks the repository prefix,
    // Replace leaves it unchanged and the same path is queued twice.
    ObsoleteFiles.Add(path.Replace(repository,root));
    ObsoleteFiles.Add(path);
  }

  public void deleteObsoletePaths()
  {
    foreach (string path in ObsoleteFiles)
    {
      filemanager.DeleteDirectory(path);
      console.Log("CacheCleaner: Delete obsolete path "+path+".");
    }
    // The list is cleared whatever DeleteDirectory returned, so each queued path gets one attempt.
    ObsoleteFiles.Clear();
  }

  public void clearfilestodelete(){
    if(this.ObsoleteFiles!=null){
      ObsoleteFiles.Clear();
    }
  }
}
public class CourierPercentageProgress
{
  protected EnvironmentVariable updaterstate;
  private static CourierPercentageProgress instance = null;
  private PercentageProgressBar progressbar;
  private bool ShowPercentage;
  
  private CourierPercentageProgress()
  {
    this.updaterstate = new EnvironmentVariable(name:"UpdaterState", default_value:"Empty", active_value:CLocalizationServer.Get("upd_checking_repository"));
    progressbar = MonoSingleton<PercentageProgressBar>.Instance;
    progressbar.setShow(false);
    ShowPercentage=true;

    // In muted runs the variable is destroyed right after it is created.
    if (Cerberus.MutedExecution())
    {
      this.updaterstate.destroyVariable();
    }
  }
  public static CourierPercentageProgress Instance
  {
    get
    {
      if (instance == null)
      {
        instance = new CourierPercentageProgress();
      }
      return instance;
    }
  }

  public void SetText(float percentage, string text, bool sendtext = false)
  {
    // Locks on the instance, as addsubPercentage does, so text and bar updates do not interleave.
    lock(this)
    {
      if (!Cerberus.MutedExecution())
      {
        if (ShowPercentage)
        {
          if (this.updaterstate!=null && sendtext && percentage>=0)
          {
            // For percentage 42.37 and text "Downloading", this sets "Downloading... 42.4%".
            this.updaterstate.setValue(text + "... "+ System.Math.Round((decimal)percentage, 1) +"%");
          }
          else if (this.updaterstate!=null && sendtext && percentage <0)
          {
            // A negative percentage sets only the text and leaves the bar untouched.
            this.updaterstate.setValue(text);
          }

          if (percentage >= 0)
          {
          progressbar.setShow(true);
          progressbar.setPercentage(percentage);
          }
        }
        else
        {
            // After DoNotShowPercentage, every call destroys the variable until EraseText resets
            // the flag.
            this.updaterstate.destroyVariable();
        }

      }else{
        this.updaterstate.destroyVariable();
      }
    }
  }

  public void addsubPercentage(float value){
    lock(this)
    {
      progressbar.addsubPercentage(value);
    }
  }

  public void DoNotShowPercentage()
  {
    ShowPercentage=false;
  }

  public void EraseText()
  {
    
    this.updaterstate.destroyVariable();
    
    if (!Cerberus.MutedExecution())
    {
      progressbar.setShow(false);
    }
    // Re-enables display so that later SetText calls show text and percentage again.
    ShowPercentage=true;
  }
}
