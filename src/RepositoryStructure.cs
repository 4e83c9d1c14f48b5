/*
 * Lazily created singleton that builds the folder layout of the installed application and its
 * asset bundles. The layout is rooted at a configurable path or, with isDownloadsPath, at that
 * root's download cache. Each GetXxxPath method builds on GetRootPath by adding '/'-separated
 * segments, and isRelativePath drops the root from the front. Caller-supplied lists of language,
 * country, product, scenario, exercise and vehicle names drive GetBundlesPaths and the
 * GetAllXxxPaths methods, which expand them into every candidate folder. GetPaths puts the
 * application folder first, adds those bundle folders, and keeps only folders listed in
 * AvailablePaths.txt when that file was loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

public class RepositoryStructure
{
	private static RepositoryStructure instance;

	/// <summary>
	/// Stays false until Initialize is called. While it is false, every Set...BundlesRelativePaths
	/// call that returns a bool reports no change.
	/// </summary>
	bool initialized;

	/// <summary>
	/// Default root only; the Instance getter replaces it with the configured root_path as soon as
	/// the object is created.
	/// </summary>
	private string rootPath                 = "C:\\Simulators\\Simescar";
	private string downloadsPath            = "DownloadCache";

	private string applicationRelativePath  = "Application";

	private string simescarDataRelativePath = "Simescar_Data";

	private string applicationDataRelativePath      = "Data";

	private string assetsBundlesRelativeFilePath    = "AssetsBundles/AssetsBundles.xml";

	private string bundlesRelativePath      = "AssetBundles";
	private string commonRelativePath       = "common";
	private string languageRelativePath     = "Language";
	private string countryRelativePath      = "Localization";
	private string productRelativePath      = "Product";
	private string scenarioRelativePath     = "Scenario";
	private string exerciseRelativePath     = "Exercise";
	private string vehicleRelativePath      = "Vehicle";

	private List<string> commonBundlesRelativePaths     = new List<string>();
	private List<string> languageBundlesRelativePaths   = new List<string>();
	private List<string> countryBundlesRelativePaths    = new List<string>();
	private List<string> productBundlesRelativePaths    = new List<string>();
	private List<string> scenarioBundlesRelativePaths   = new List<string>();
	private List<string> exerciseBundlesRelativePaths   = new List<string>();
	private List<string> vehicleBundlesRelativePaths    = new List<string>();

	private string updaterRelativePath      = "ScnUpdater";

	/// <summary>
	/// Marker appended to the language, product and country lists in GetBundlesPaths. A combination
	/// made of the marker alone in all three places stands for the common folder.
	/// </summary>
	private string DoeToken = "xx";

	/// <summary>
	/// Trimmed, non-blank lines from AvailablePaths.txt. While this list is empty, FilterPaths
	/// returns every candidate unchanged.
	/// </summary>
	List<string> relativeAvailablePaths = new List<string>();

	private RepositoryStructure () {}

	public static RepositoryStructure Instance 
	{
		get
		{
			// On first access the root is taken from UpdaterConfiguration and AvailablePaths.txt
			// is read. LoadRelativeAvailablePaths is called only here, so later edits to that file
			// are not seen while the instance exists.
			if (instance == null)
			{
				instance = new RepositoryStructure();

				instance.SetRootPath(UpdaterConfiguration.Instance.root_path);
				
				instance.LoadRelativeAvailablePaths();
			}

			return instance;
		}
	}

	/// <summary>
	/// Once this is called, later list setters compare the new list with the stored one, so changes
	/// are reported only from then on.
	/// </summary>
	public void Initialize ()
	{
		initialized = true;
	}

	public void SetRootPath (string rootPath) {
		this.rootPath = rootPath;
	}
	
	/// <summary>
	/// Example with root R: (false,false) gives "R", (false,true) gives "R/DownloadCache",
	/// (true,true) gives "DownloadCache", and (true,false) gives "". Every longer path adds
	/// "/segment" to this result, so the last case gives relative paths that start with "/".
	/// </summary>
	public string GetRootPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		// Ruta del Launcher
		string path = string.Empty;
		
		if (!isRelativePath)
			path = rootPath;
		if (isDownloadsPath) {
			// The separator is added only when there is a root in front, so the relative download
			// path has no leading '/'.
			if (!string.IsNullOrEmpty(path))
				path += "/";
			path += downloadsPath;
		}
		
		return path;
	}
	
	private void SetDownloadsPath (string downloadsPath) {
		this.downloadsPath = downloadsPath;
	}
	
	private string GetDownloadsPath () {
		return downloadsPath;
	}
	
	public void SetApplicationRelativePath (string applicationRelativePath) {
		this.applicationRelativePath = applicationRelativePath;
	}

	public string GetApplicationPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetRootPath(isRelativePath, isDownloadsPath) + "/" + applicationRelativePath;
	}

	public void SetSimescarDataRelativePath (string simescarDataRelativePath) {
		this.simescarDataRelativePath = simescarDataRelativePath;
	}

	public string GetSimescarDataPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetApplicationPath(isRelativePath, isDownloadsPath) + "/" + simescarDataRelativePath;
	}

	public void SetApplicationDataRelativePath (string applicationDataRelativePath) {
		this.applicationDataRelativePath = applicationDataRelativePath;
	}

	public string GetApplicationDataPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetApplicationPath(isRelativePath, isDownloadsPath) + "/" + applicationDataRelativePath;
	}

	public void SetAssetsBundlesRelativeFilePath (string assetsBundlesRelativeFilePath) {
		this.assetsBundlesRelativeFilePath = assetsBundlesRelativeFilePath;
	}

	/// <summary>
	/// With defaults and (false,false) this gives
	/// "R/Application/Data/AssetsBundles/AssetsBundles.xml"; with (true,false) it gives
	/// "/Application/Data/AssetsBundles/AssetsBundles.xml".
	/// </summary>
	public string GetAssetsBundlesFilePath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetApplicationDataPath(isRelativePath, isDownloadsPath) + "/" + assetsBundlesRelativeFilePath;
	}

	public void SetBundlesRelativePath (string bundlesRelativePath) {
		this.bundlesRelativePath = bundlesRelativePath;
	}

	/// <summary>
	/// Bundle folders sit directly under the root or download cache, beside Application and not
	/// inside it.
	/// </summary>
	public string GetBundlesPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetRootPath(isRelativePath, isDownloadsPath) + "/" + bundlesRelativePath;
	}

	public void SetCommonRelativePath (string relativePath) {
		commonRelativePath = relativePath;
	}

	public string GetCommonPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetBundlesPath(isRelativePath, isDownloadsPath) + "/" + commonRelativePath;
	}

	/// <summary>
	/// The basePath overloads put a category folder under any folder. FolderPaths uses them to
	/// build subfolders inside a single exercise or vehicle folder.
	/// </summary>
	public string GetCommonPath (string basePath) {
		return basePath + "/" + commonRelativePath;
	}

	public void SetLanguagePath (string relativePath) {
		languageRelativePath = relativePath;
	}

	public string GetLanguagePath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetBundlesPath(isRelativePath, isDownloadsPath) + "/" + languageRelativePath;
	}

	public string GetLanguagePath (string basePath) {
		return basePath + "/" + languageRelativePath;
	}

	public void SetCountryRelativePath (string relativePath) {
		countryRelativePath = relativePath;
	}

	public string GetCountryPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetBundlesPath(isRelativePath, isDownloadsPath) + "/" + countryRelativePath;
	}

	public string GetCountryPath (string basePath) {
		return basePath + "/" + countryRelativePath;
	}

	public void SetProductRelativePath (string relativePath) {
		productRelativePath = relativePath;
	}

	public string GetProductPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetBundlesPath(isRelativePath, isDownloadsPath) + "/" + productRelativePath;
	}

	public string GetProductPath (string basePath) {
		return basePath + "/" + productRelativePath;
	}

	public string GetScenarioPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetBundlesPath(isRelativePath, isDownloadsPath) + "/" + scenarioRelativePath;
	}

	public string GetExercisePath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetBundlesPath(isRelativePath, isDownloadsPath) + "/" + exerciseRelativePath;
	}
	
	public string GetVehiclePath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetBundlesPath(isRelativePath, isDownloadsPath) + "/" + vehicleRelativePath;
	}

	/// <summary>
	/// Unlike the other list setters, this one does no comparison and returns nothing.
	/// </summary>
	public void SetCommonBundlesRelativePaths (List<string> commonBundlesRelativePaths) {
		this.commonBundlesRelativePaths = commonBundlesRelativePaths;
	}

	/// <summary>
	/// Returns true when no change is seen. Before Initialize, or when both arguments are the same
	/// list object, it returns true without looking at the contents. Otherwise a null on either
	/// side, a different count, or any old entry missing from the new list counts as a change.
	/// Except works on distinct values, so order is ignored and old [a,a,b] against new [a,b,b]
	/// counts as unchanged: the counts match and nothing from the old list is missing.
	/// </summary>
	bool InitializedListsComparison (List<string> oldList, List<string> newList) {
		// Devuelve true si no se detectan cambios
		if (initialized && oldList != newList) {
			if ((oldList == null) || (newList == null) || (oldList.Count() != newList.Count()) || (oldList.Except(newList).Count() > 0))
				return false;
		}
		return true;
	}

	public bool SetLanguageBundlesRelativePaths (List<string> languageBundlesRelativePaths) {
		// Devuelve true si no se detectan cambios
		bool noChanges = InitializedListsComparison(this.languageBundlesRelativePaths, languageBundlesRelativePaths);
		// The new list is stored even when a change is reported. The caller's list object itself
		// is kept, so later edits to it show up here.
		this.languageBundlesRelativePaths = languageBundlesRelativePaths;
		return noChanges;
	}

	public bool SetCountryBundlesRelativePaths (List<string> countryBundlesRelativePaths) {
		// Devuelve true si no se detectan cambios
		bool noChanges = InitializedListsComparison(this.countryBundlesRelativePaths, countryBundlesRelativePaths);
		this.countryBundlesRelativePaths = countryBundlesRelativePaths;
		return noChanges;
	}

	public bool SetProductBundlesRelativePaths (List<string> productBundlesRelativePaths) {
		// Devuelve true si no se detectan cambios
		bool noChanges = InitializedListsComparison(this.productBundlesRelativePaths, productBundlesRelativePaths);
		this.productBundlesRelativePaths = productBundlesRelativePaths;
		return noChanges;
	}

	public bool SetScenarioBundlesRelativePaths (List<string> scenarioBundlesRelativePaths) {
		// Devuelve true si no se detectan cambios
		bool noChanges = InitializedListsComparison(this.scenarioBundlesRelativePaths, scenarioBundlesRelativePaths);
		this.scenarioBundlesRelativePaths = scenarioBundlesRelativePaths;
		return noChanges;
	}

	public bool SetExerciseBundlesRelativePaths (List<string> exerciseBundlesRelativePaths) {
		// Devuelve true si no se detectan cambios
		bool noChanges = InitializedListsComparison(this.exerciseBundlesRelativePaths, exerciseBundlesRelativePaths);
		this.exerciseBundlesRelativePaths = exerciseBundlesRelativePaths;
		return noChanges;
	}
	
	public bool SetVehicleBundlesRelativePaths (List<string> vehicleBundlesRelativePaths) {
		// Devuelve true si no se detectan cambios
		bool noChanges = InitializedListsComparison(this.vehicleBundlesRelativePaths, vehicleBundlesRelativePaths);
		this.vehicleBundlesRelativePaths = vehicleBundlesRelativePaths;
		return noChanges;
	}

	/// <summary>
	/// Scenario names are lowercased, unlike exercise and vehicle names, and each scenario gives
	/// exactly one folder: "&lt;bundles&gt;/Scenario/&lt;name&gt;".
	/// </summary>
	public List<string> GetAllScenarioPaths (bool isRelativePath = false, bool isDownloadsPath = false) {
		List<string> values = new List<string>();
		// For each scenario exists
		foreach (string scenario in scenarioBundlesRelativePaths) {
			string scenarioPath = GetScenarioPath(isRelativePath, isDownloadsPath) + "/" + scenario.ToLower();
			values.Add(scenarioPath);
		}

		return values;
	}

	/// <summary>
	/// Each exercise gives only language subfolders, for example
	/// "&lt;bundles&gt;/Exercise/&lt;name&gt;/Language/&lt;lang&gt;" for each language in the list.
	/// </summary>
	public List<string> GetAllExercisePaths (bool isRelativePath = false, bool isDownloadsPath = false) {
		List<string> values = new List<string>();

		// For each exercise exists
		foreach (string exercise in exerciseBundlesRelativePaths) {
			string exercisePath = GetExercisePath(isRelativePath, isDownloadsPath) + "/" + exercise;
			values.AddRange(FolderPaths(exercisePath, false, true, false, false));
		}
		
		return values;
	}

	/// <summary>
	/// Each vehicle gives its common folder plus one folder per language, country and product, in
	/// that order.
	/// </summary>
	public List<string> GetAllVehiclePaths (bool isRelativePath = false, bool isDownloadsPath = false) {
		List<string> values = new List<string>();
		// For each scenario exists
		foreach (string vehicle in vehicleBundlesRelativePaths) {
			string vehiclePath = GetVehiclePath(isRelativePath, isDownloadsPath) + "/" + vehicle;
			
			values.AddRange(FolderPaths(vehiclePath, true, true, true, true));
		}
		
		return values;
	}

	/// <summary>
	/// Output order is common, then languages, then countries, then products. For example,
	/// folderPath "X" with languages [es, en] and only language set gives "X/Language/es" and
	/// "X/Language/en". An empty list adds nothing for its category.
	/// </summary>
	private List<string> FolderPaths (string folderPath, bool common, bool language, bool country, bool product) {
		List<string> values = new List<string>();

		// Si common es true se añade la ruta a values
		if (common)
			values.Add(GetCommonPath(folderPath));

		// For each language bundle
		if (language) {
			foreach (string languageBundlesRelativePath in languageBundlesRelativePaths) {
				string languagePath = GetLanguagePath(folderPath) + "/" + languageBundlesRelativePath;
				
				values.Add(languagePath);
			}
		}
		
		// For each country bundle
		if (country) {
			foreach (string countryBundlesRelativePath in countryBundlesRelativePaths) {
				string countryPath = GetCountryPath(folderPath) + "/" + countryBundlesRelativePath;
				
				values.Add(countryPath);
			}
		}
		
		// For each product bundle
		if (product) {
			foreach (string productBundlesRelativePath in productBundlesRelativePaths) {
				string productPath = GetProductPath(folderPath) + "/" + productBundlesRelativePath;
				
				values.Add(productPath);
			}
		}

		return values;
	}

	/// <summary>
	/// Every language × product × country combination is built, with each list extended by the
	/// marker token, giving (L+1)(P+1)(C+1) entries. Exactly one of these is the all-marker
	/// combination, which maps to the common folder. For example, one language, one product and one
	/// country give 8 entries: 7 names of the form country_language_product, where any part may be
	/// the marker, plus "common".
	/// </summary>
	public List<string> GetBundlesPaths (bool isRelativePath = false, bool isDownloadsPath = false) {
		List<string> values = new List<string>();
		List<string> tempContainer = new List<string>();

		List<string> tempLanguageBundlesRelativePaths = new List<string>();
		tempLanguageBundlesRelativePaths.AddRange(languageBundlesRelativePaths);
		tempLanguageBundlesRelativePaths.Add(DoeToken);

		List<string> tempProductBundlesRelativePaths = new List<string>();
		tempProductBundlesRelativePaths.AddRange(productBundlesRelativePaths);
		tempProductBundlesRelativePaths.Add(DoeToken);
		
		List<string> tempCountryBundlesRelativePaths = new List<string>();
		tempCountryBundlesRelativePaths.AddRange(countryBundlesRelativePaths);
		tempCountryBundlesRelativePaths.Add(DoeToken);

		foreach (string language in tempLanguageBundlesRelativePaths)
		{
			foreach (string product in tempProductBundlesRelativePaths)
			{
				foreach (string country in tempCountryBundlesRelativePaths)
				{

					// The marker is compared without regard to case, so a real list entry that
					// differs from it only in case is treated as the marker.
					if (!language.ToLower().Equals(DoeToken.ToLower()) ||
					    !product.ToLower().Equals(DoeToken.ToLower()) ||
					    !country.ToLower().Equals(DoeToken.ToLower()))
					{
						// Parts are lowercased and joined country first, then language, then the
						// product after StringUtility.TrimEnd with "pi".
						tempContainer.Add (country.ToLower() + "_" + language.ToLower() + "_" + StringUtility.TrimEnd(product.ToLower(), "pi"));
					}
					else
					{
						// Is common
						tempContainer.Add (commonRelativePath);
					}
				}
			}
		}

		foreach (string localization in tempContainer) {
			// The first set of results is the bundles root followed by each name. The scenario
			// loop below repeats the same names under each scenario folder, so the total is (S+1)
			// times the number of combinations.
			string relativeBasePath = GetBundlesPath(isRelativePath, isDownloadsPath) + "/" + localization;
			values.Add(relativeBasePath);
		}

		foreach (string relativeScenarioPath in GetAllScenarioPaths(isRelativePath, isDownloadsPath)) {
			foreach (string localization in tempContainer) {
				// Logs one line for every scenario and combination pair, so the number of log
				// lines grows with S·(L+1)(P+1)(C+1).
				MonoSingleton<ConsoleAnimateText>.Instance.Log("GetBundlesPaths: localization: "+localization);
				string pathtoadd = relativeScenarioPath + "/" + localization;
				values.Add(pathtoadd);
			}
		}
		
		return values;
	}

	public void SetUpdaterRelativePath (string updaterRelativePath) {
		this.updaterRelativePath = updaterRelativePath;
	}

	public string GetUpdaterPath (bool isRelativePath = false, bool isDownloadsPath = false) {
		return GetRootPath(isRelativePath, isDownloadsPath) + "/" + updaterRelativePath;
	}

	/// <summary>
	/// The application folder always comes first, ahead of every bundle folder, before filtering.
	/// </summary>
	public List<string> GetPaths (bool isRelativePath = false, bool isDownloadsPath = false) {
		List<string> values = new List<string>();

		// Ruta a la aplicación
		values.Add(GetApplicationPath(isRelativePath, isDownloadsPath));

		// Rutas a los bundles
		values.AddRange(GetBundlesPaths(isRelativePath, isDownloadsPath));

		// Filtro de vacíos
		values = values.Where(p => !string.IsNullOrEmpty(p)).ToList();

		// Filtramos el array en función de las carpetas disponibles
		return FilterPaths(values, isRelativePath, isDownloadsPath);
	}

	/// <summary>
	/// The file path is relative to the process working directory. A missing file leaves the list
	/// empty, which turns filtering off.
	/// </summary>
	private void LoadRelativeAvailablePaths ()
	{
		if(!File.Exists(".\\Launcher_Data\\configuration\\AvailablePaths.txt"))
		{
			Debug.Log (">>>> LoadRelativeAvailablePaths(): No existe el fichero .\\Launcher_Data\\configuration\\AvailablePaths.txt");
			return;
		}

		relativeAvailablePaths = new List<string> ();
		using (StreamReader reader = new StreamReader (".\\Launcher_Data\\configuration\\AvailablePaths.txt"))
		{
			while(reader.Peek() >= 0)
			{
				string line = reader.ReadLine ();

				// Lines are trimmed, and blank or whitespace-only lines are skipped.
				if(!string.IsNullOrEmpty(line.Trim()))
				{
					relativeAvailablePaths.Add (line.Trim());
				}
			}
		}
		
		string logContentToShow = string.Empty;
		foreach(string cadena in relativeAvailablePaths)
		{
			logContentToShow += "  -" + cadena + "\n";
		}
		Debug.Log (">>>> LoadRelativeAvailablePaths(): Carpetas disponibles (rutas relativas) {\n" + logContentToShow + "\n}\n");
	}

	/// <summary>
	/// A candidate is kept only when its lowercase, forward-slash form exactly equals root + "/" +
	/// an available entry in the same form. Each normalized path is kept only once; the first
	/// occurrence wins and keeps its original spelling. Example: root "C:\R" and entry
	/// "AssetBundles\common" give "c:/r/assetbundles/common", which matches the candidate
	/// "C:\R/AssetBundles/common". The match is exact, so listing a parent folder does not let in
	/// its subfolders.
	/// </summary>
	private List<string> FilterPaths (List<string> allPaths, bool isRelativePath = false, bool isDownloadsPath = false)
	{
		// Absolute paths for available paths
		// Filtramos el array en función de las carpetas disponibles
		// Si el fichero AvailablePaths no existe, se sigue el método original
		if(relativeAvailablePaths==null || relativeAvailablePaths.Count == 0) {
			return allPaths;
		}

		List<string> pathsAfterFiltering = new List<string> ();
		List<string> aux_availablePaths = new List<string> ();

		// Convertimos los paths disponibles en paths absolutos
		// Los nuevos paths contienen el prefijo que se obtiene de "GetRootPath(isRelativePath, isDownloadsPath)"
		foreach(string availablePath in relativeAvailablePaths)
		{
			// The prefix comes from the same flags as the candidates, so relative and
			// download-cache candidates are compared with entries built the same way.
			aux_availablePaths.Add ((GetRootPath(isRelativePath, isDownloadsPath) + "/" + availablePath).ToLower().Replace('\\','/'));
		}

		// Si el path está disponible, se agrega al array resultante
		List<string> alreadyAddedPaths = new List<string>();
		foreach(string path in allPaths)
		{
			if(aux_availablePaths.Contains(path.ToLower().Replace('\\','/')) && !alreadyAddedPaths.Contains(path.ToLower().Replace('\\','/')))
			{
				pathsAfterFiltering.Add(path);
				alreadyAddedPaths.Add(path.ToLower().Replace('\\','/'));
			}
		}

		// The three log blocks list, in order, the candidates, the normalized available paths and
		// the paths that were kept.
		string logContentToShow = string.Empty;
		foreach(string cadena in allPaths)
		{
			logContentToShow += "  -" + cadena + "\n";
		}
		Debug.Log (">>>> FilterPaths(): Carpetas candidatas (rutas absolutas) {\n" + logContentToShow + "\n}\n");

		logContentToShow = string.Empty;
		foreach(string cadena in aux_availablePaths)
		{
			logContentToShow += "  -" + cadena + "\n";
		}
		Debug.Log (">>>> FilterPaths(): Carpetas disponibles (rutas absolutas) {\n" + logContentToShow + "\n}\n");

		logContentToShow = string.Empty;
		foreach(string cadena in pathsAfterFiltering)
		{
			logContentToShow += "  -" + cadena + "\n";
		}
		Debug.Log (">>>> FilterPaths(): Carpetas resultantes del filtro (rutas absolutas) {\n" + logContentToShow + "\n}\n");

		
		return pathsAfterFiltering;
	}
}
