/// <summary>
/// Supplies fixed configuration key strings through static read-only properties that return the
/// same literal on every call, pairing a single key such as Language with a plural Available...
/// key; the empty constructor does nothing, so the class is used through its static members.
/// </summary>
public class CerberusConfigurationKeys
{
	public CerberusConfigurationKeys()
	{
	}
	public static string LanguageKey
	{
		get
		{
			return "Language";
		}
	}
	public static string LanguagesKey
	{
		get
		{
			return "AvailableLanguages";
		}
	}
	public static string CountryKey
	{
		get
		{
			return "Country";
		}
	}
	public static string CountriesKey
	{
		get
		{
			return "AvailableCountries";
		}
	}
	public static string ProductKey
	{
		get
		{
			return "Product";
		}
	}
	public static string ProductsKey
	{
		get
		{
			return "AvailableProductModels";
		}
	}
	public static string ScenariosKey
	{
		get
		{
			return "AvailableScenarios";
		}
	}
	public static string ExercisesKey
	{
		get
		{
			return "AvailableExercises";
		}
	}
	public static string VehiclesKey
	{
		get
		{
			return "AvailableVehicles";
		}
	}
}
