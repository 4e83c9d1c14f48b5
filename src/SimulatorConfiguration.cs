/*
 * Loads simulator parameters for a main product and country, and for combinations drawn from the
 * available products and countries, then answers queries by pooling values across all of them. The
 * constructor takes the product, the country and both available lists from Cerberus when it
 * returns values, and from UpdaterConfiguration otherwise. It builds one SimulatorParameters per
 * pair through LoadParametersFromAvailableProductAndAvailableCountry. Each set merges a product
 * file, an optional product-root file and a product-by-country file, then reads the exercise
 * templates that the merged list names in order to collect scenarios. GetValues and GetScenarios
 * read MainParameters first and then every entry of AvailableParameters, dropping duplicates while
 * ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.IO;

using UnityEngine;

/// <summary>
/// Manager for simulator configuration.
/// </summary>
public class SimulatorConfiguration
{
	/// <summary>
	/// Parameters for one product and country pair. Every dictionary starts empty, so a file whose
	/// load throws leaves its dictionary empty rather than null.
	/// </summary>
	private class SimulatorParameters 
	{
		public XmlDocument[] exerciseXmls = null;
		public Dictionary<string, Param> parametersProduct = new Dictionary<string, Param>();
		public Dictionary<string, Param> parametersProductRoot = new Dictionary<string, Param>();
		public Dictionary<string, Param> parametersProductCountry = new Dictionary<string, Param>();
		public Dictionary<string, Param> parametersProductMerged = new Dictionary<string, Param>();
		public Dictionary<string, string[]> parametersExercise = new Dictionary<string, string[]>();
	}

	/// <summary>
	/// Set by the constructor for the chosen product and country. AvailableParameters holds the
	/// extra combinations and is empty, not null, when neither available list is given.
	/// </summary>
	private SimulatorParameters MainParameters = null;
	private SimulatorParameters[] AvailableParameters = null;
		
	/// <summary>
	/// Load parameters from configuration files.
	/// l0: default configuration product & default configuration country.
	/// l1: specific configuration product > [specific configuration product | default configuration associated country] + [specific configuration product | default configuration associated country]
	/// </summary>
	public SimulatorConfiguration(string rootNodeName)
	{
		UpdaterConfiguration updateConfiguration = UpdaterConfiguration.Instance;

		// A value from Cerberus overrides the updater configuration. Only its first value is used
		// for the product and the country, while the available lists take every value.
		string Configuration_ProductModel = Cerberus.GetValuesOfParameter("Configuration_ProductModel").IsNull() ? updateConfiguration.Product : Cerberus.GetValuesOfParameter("Configuration_ProductModel").First ();
		string Configuration_Country = Cerberus.GetValuesOfParameter("Configuration_Country").IsNull() ? updateConfiguration.Country : Cerberus.GetValuesOfParameter("Configuration_Country").First ();
		string[] Configuration_AvailableProductModels = Cerberus.GetValuesOfParameter("Configuration_AvailableProductModels").IsNull() ? updateConfiguration.AvailableProductModels : Cerberus.GetValuesOfParameter("Configuration_AvailableProductModels").IsNotNull() ? Cerberus.GetValuesOfParameter("Configuration_AvailableProductModels").ToArray() : null;
		string[] Configuration_AvailableCountries = Cerberus.GetValuesOfParameter("Configuration_AvailableCountries").IsNull() ? updateConfiguration.AvailableCountries : Cerberus.GetValuesOfParameter("Configuration_AvailableCountries").IsNotNull() ? Cerberus.GetValuesOfParameter("Configuration_AvailableCountries").ToArray() : null;

		MainParameters = LoadParametersFromAvailableProductAndAvailableCountry(rootNodeName, Configuration_ProductModel, Configuration_Country);

		List<SimulatorParameters> tmpParameters = new List<SimulatorParameters>();
		if ( Configuration_AvailableCountries != null )
		{
			// Each available country yields the main product with that country and, for each
			// available product, that product with both the main country and that country.
			// Example: countries es and fr with product A give (main, es), (A, main), (A, es),
			// (main, fr), (A, main), (A, fr), which is six sets, with (A, main) loaded twice.
			foreach ( string country in Configuration_AvailableCountries )
			{
				tmpParameters.Add( LoadParametersFromAvailableProductAndAvailableCountry(rootNodeName, Configuration_ProductModel, country) );
				if ( Configuration_AvailableProductModels != null )
				{
					foreach ( string product in Configuration_AvailableProductModels )
					{
						tmpParameters.Add( LoadParametersFromAvailableProductAndAvailableCountry(rootNodeName, product, Configuration_Country) );
						tmpParameters.Add( LoadParametersFromAvailableProductAndAvailableCountry(rootNodeName, product, country) );
					}
				}
			}
		}
		else if ( Configuration_AvailableProductModels != null )
		{
			// With no country list, each available product is paired only with the main country.
			foreach ( string product in Configuration_AvailableProductModels )
			{
				tmpParameters.Add( LoadParametersFromAvailableProductAndAvailableCountry(rootNodeName, product, Configuration_Country) );
			}
		}

		AvailableParameters = tmpParameters.ToArray();
	}

	/// <summary>
	/// Gets tyype of the exercise.
	/// data = softwaretype
	/// </summary>
	/// 
	/// <returns>
	/// Software type.
	/// </returns>
	public void GetSoftwaretype (out Param softwareType)
	{
		// softwareType is left at its default when the merged parameters lack Product_Id.
		MainParameters.parametersProductMerged.TryGetValue("Product_Id", out softwareType);
	}

    /// <summary>
    /// Get the values of products, product roots and countries.
    /// </summary>
    /// <param name="key"> Target key of the exercise </param>
	/// <returns>
	/// values of keys.
	/// </returns>
	public string[] GetValues(string key)
	{
		List<string> config = new List<string>(); 
		if ( MainParameters != null && MainParameters.parametersProductMerged != null && MainParameters.parametersProductMerged.Keys.Contains(key) )
		{
			// The key's single value is added before its list of values.
			config.Add( MainParameters.parametersProductMerged[key].value );
			config.AddRange( MainParameters.parametersProductMerged[key].values );
		}

		foreach (SimulatorParameters item in AvailableParameters) 
		{
			if ( item != null && item.parametersProductMerged != null && item.parametersProductMerged.Keys.Contains(key) )
			{
				config.Add( item.parametersProductMerged[key].value );
				config.AddRange( item.parametersProductMerged[key].values );
			}
		}

		// Distinct keeps the first occurrence of each value ignoring case, so MainParameters'
		// values lead the result.
		return config.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
	}

	/// <summary>
	/// Gets the languages.
	/// </summary>
	/// <returns>
	/// The languages.
	/// </returns>
	public string[] GetLanguages()
	{
		List<string> parameters = new List<string>();
		
		// Each GetValues call is deduplicated on its own, so a language present in both the
		// available list and Configuration_Language appears twice in the result.
		parameters.AddRange( GetValues("Configuration_AvailableLanguages") );
		parameters.AddRange( GetValues("Configuration_Language") );
		return parameters.ToArray();
	}

	/// <summary>
	/// Gets the countries.
	/// </summary>
	/// <returns>
	/// The countries.
	/// </returns>
	public string[] GetCountries()
	{
		List<string> countries = new List<string>();
		
		// As with languages, a country can appear once from each key.
		countries.AddRange( GetValues("Configuration_AvailableCountries") );
		countries.AddRange( GetValues("Configuration_Country") );

		return countries.ToArray();
	}

    /// <summary>
    /// Gets the scenarios.
    /// data = scenarios
    /// </summary>
    /// <returns>
    /// The scenarios.
    /// </returns>
    public string[] GetScenarios()
    {
        List<string> scenarios = new List<string>();

		// Scenario names were lower-cased when collected, and the final Distinct drops repeats
		// across sets.
		if ( MainParameters != null && MainParameters.parametersExercise != null && MainParameters.parametersExercise.Keys.Contains("SCENARIO") )
		{
			scenarios.AddRange ( MainParameters.parametersExercise["SCENARIO"].ToArray () );
		}

		foreach (SimulatorParameters item in AvailableParameters) 
		{
			if ( item != null && item.parametersExercise != null && item.parametersExercise.Keys.Contains("SCENARIO") )
			{
				scenarios.AddRange ( item.parametersExercise["SCENARIO"].ToArray () );
			}
		}

		return scenarios.Distinct(StringComparer.OrdinalIgnoreCase).ToArray ();
	}

	private SimulatorParameters LoadParametersFromAvailableProductAndAvailableCountry(string rootNodeName, string product, string country)
	{
		UpdaterConfiguration updateConfiguration = UpdaterConfiguration.Instance;
		ConsoleAnimateText console = ConsoleAnimateText.Instance;

		SimulatorParameters parameters = new SimulatorParameters();

		string productRootFile = null;
		string productFile = null;
		string productByCountryFile = null;
		
		productFile = Application.dataPath + UpdaterFileNames.productFile(product);//Config product file.
		productByCountryFile = Application.dataPath + UpdaterFileNames.productByCountryFile(product, country);//Config product by country file.

		// Each file is loaded in its own try block, so a failing file is logged and the others
		// still load.
		try
		{
			parameters.parametersProduct = ParamUtils.LoadParamFile(productFile, rootNodeName);
		}
		catch(Exception ex) 
		{
			console.LogError("SimulatorConfiguration: LoadParametersFromProduct error loading: " + productFile);
			console.LogError(ex.ToString());
		}
		
		try
		{
			// The by-country file is read with the fixed root element Configuration, not
			// rootNodeName.
			parameters.parametersProductCountry = ParamUtils.LoadParamFile(productByCountryFile, "Configuration");
		}
		catch(Exception ex) 
		{
			console.LogError("SimulatorConfiguration: LoadParametersFromProduct error loading: " + productByCountryFile);
			console.LogError(ex.ToString());
		}

		if ( parameters.parametersProduct != null && parameters.parametersProduct.ContainsKey("Configuration_ProductRoot") )
		{
			string productRoot = parameters.parametersProduct["Configuration_ProductRoot"].value;

			// The root file is loaded only when Configuration_ProductRoot names something other
			// than the updater configuration's Product, compared case-sensitively. That comparison
			// uses the updater's product, not the product argument.
			if (!updateConfiguration.Product.Equals(productRoot))
				productRootFile = Application.dataPath + "/configuration/products/product_config_" + productRoot + ".xml";
		}

		try
		{
			if (!String.IsNullOrEmpty(productRootFile))
				parameters.parametersProductRoot = ParamUtils.LoadParamFile(productRootFile, rootNodeName);
		}
		catch(Exception ex) 
		{
			console.LogError("SimulatorConfiguration: LoadParametersFromProduct error loading: " + productRootFile);
			console.LogError(ex.ToString());
		}
		
		
		// The merged dictionary is built in three passes: product file, then product-root file,
		// then by-country file. Each pass adds only keys not yet present, so the earlier file
		// wins. Example: Configuration_Language es in the product file and fr in the by-country
		// file gives es.
		if ( parameters.parametersProductCountry != null )
		{
			parameters.parametersProductMerged = parameters.parametersProductMerged.Concat(parameters.parametersProduct.Where(kvp => !parameters.parametersProductMerged.ContainsKey(kvp.Key))).ToDictionary(x => x.Key, x => x.Value);
		}

		if ( parameters.parametersProductRoot != null )
		{
			parameters.parametersProductMerged = parameters.parametersProductMerged.Concat(parameters.parametersProductRoot.Where(kvp => !parameters.parametersProductMerged.ContainsKey(kvp.Key))).ToDictionary(x => x.Key, x => x.Value);
		}
		
		if ( parameters.parametersProduct != null )
		{
			parameters.parametersProductMerged = parameters.parametersProductMerged.Concat(parameters.parametersProductCountry.Where(kvp => !parameters.parametersProductMerged.ContainsKey(kvp.Key))).ToDictionary(x => x.Key, x => x.Value);	
		}
		
		try
		{
			// exerciseXmls is an out argument bound to the field. If a template throws midway, the
			// field keeps the partly filled array and no SCENARIO entry is added, leaving this set
			// without scenarios.
			LoadExercisesRequirements( out parameters.exerciseXmls, parameters.parametersProductMerged, ref parameters.parametersExercise);
		}
		catch(Exception ex) 
		{
			console.LogError("SimulatorConfiguration: LoadParametersFromProduct error loading: " + "Exercise Requirements");
			console.LogError(ex.ToString());
		}
		
		console.LogOk ("SimulatorConfiguration: LoadParametersFromProduct successfully loaded.");

		return parameters;
	}

	/// <summary>
	/// Loads the exercises requirements (software type - scenarios).
	/// </summary>
	private void LoadExercisesRequirements(out XmlDocument[] exerciseXmls, Dictionary<string, Param> parametersProductMerged, ref Dictionary<string, string[]> parametersExercise)
	{
		ConsoleAnimateText console = ConsoleAnimateText.Instance;
		exerciseXmls = null;
		
		console.Log("LoadExercisesRequirements: parametersProductMerged - " + parametersProductMerged.Keys.Count );

		Param availExercises = null;
		// Without Product_AvailableExercises the method returns with exerciseXmls null and
		// parametersExercise unchanged.
		parametersProductMerged.TryGetValue("Product_AvailableExercises", out availExercises);
		if(availExercises == null)
		{
			console.Log("LoadExercisesRequirements: Exercise list is null.");
			return;
		}

		string[] exercises = availExercises.values;
		// One document slot per listed exercise name. Slot i holds the template named by
		// values[i], loaded from configuration/data/ExercisesTemplates under Application.dataPath.
		exerciseXmls = new XmlDocument[exercises.Length];
		
		for(int i = 0; i < exercises.Length; i++)
		{
			console.Log("SimulatorConfiguration: loading, " +  Application.dataPath + "/configuration/data/ExercisesTemplates/" + exercises [i] + ".xml" );
			LoadExerciseTemplate( Application.dataPath + "/configuration/data/ExercisesTemplates/" + exercises [i] + ".xml", i, ref exerciseXmls);
		}

		GetExerciseParameters(ref exerciseXmls, ref parametersExercise);
	}

	/// <summary>
	/// Loads the exercise template.
	/// </summary>
	/// <param name="exerciseTemplatePath">Exercise template path.</param>
	/// <param name="index">Index.</param>
	private void LoadExerciseTemplate(string exerciseTemplatePath, int index, ref XmlDocument[] exerciseXmls)
	{
		// Built players read the template encrypted and decrypt it to a string, while the editor
		// reads the plain file with backslash separators. Both set XmlResolver to null, so
		// external references in the document are not resolved.
		if (!Application.isEditor)
		{
			string ExerciseTemplateString = Encryption.ReadEncryptedFile_ToString(exerciseTemplatePath);
			StringReader textReader = new StringReader(ExerciseTemplateString);
			exerciseXmls[index] = new XmlDocument();
			exerciseXmls[index].XmlResolver = null;
			exerciseXmls[index].Load(textReader);
			textReader.Close();
		}
		else
		{
			using (FileStream fs = new FileStream(exerciseTemplatePath.Replace("/", "\\"), FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
			{
				exerciseXmls[index] = new XmlDocument();
				exerciseXmls[index].XmlResolver = null;
				exerciseXmls[index].Load(fs);
			}
		}
	}

	/// <summary>
	/// Gets the exercise parameters (software types - scenarios).
	/// </summary>
	/// <returns>The exercise parameters.</returns>
	private void GetExerciseParameters (ref XmlDocument[] exerciseXmls, ref Dictionary<string, string[]> parametersExercise)
	{
		ConsoleAnimateText console = ConsoleAnimateText.Instance;

		List<string> tmp = new List<string> ();
		if ( exerciseXmls != null )
		{
			foreach (XmlDocument exerciseXml in exerciseXmls)
			{
                console.Log("exerciseXmls: exerciseXml " + exerciseXml);
                // Only parameter nodes under ExercisesDB/ExerciseTemplate/Parameters are read, and
                // each must carry a key attribute. For those keyed exactly SCENARIO, every child
                // node's text becomes a lower-cased scenario name.
                XmlNodeList xmlNodeListScenario = exerciseXml.SelectNodes("ExercisesDB/ExerciseTemplate/Parameters/parameter");
				console.Log("exerciseXmls: nodes " + xmlNodeListScenario.Count);

                foreach (XmlNode node in xmlNodeListScenario)
				{
					if (node.Attributes["key"].Value.Equals("SCENARIO"))
					{
						foreach (XmlNode variantNode in node.ChildNodes)
						{
							tmp.Add(variantNode.InnerText.ToLower());
							console.Log("Scenario: " + variantNode.InnerText + " added.");
						}
					} 
				}
			}
		}
		
		// For a fresh set the list is stored as collected, duplicates included. An existing
		// SCENARIO entry is merged with it and deduplicated ignoring case, with the new names
		// first.
		if (!parametersExercise.Keys.Contains("SCENARIO"))
		{
			parametersExercise.Add ("SCENARIO", tmp.ToArray ());
		}
		else
		{
			tmp.AddRange (parametersExercise ["SCENARIO"]);
			tmp = tmp.Distinct (StringComparer.OrdinalIgnoreCase).ToList ();
			parametersExercise ["SCENARIO"] = tmp.ToArray();
		}
	}
}
