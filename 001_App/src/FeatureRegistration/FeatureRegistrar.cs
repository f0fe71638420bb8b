/*
 * Enables this application's features by name in a shell feature container: a fixed list of names,
 * followed by the features the execution listener and SQL completion mini tools add themselves.
 */
using Devart.DbForge.Features;
using Devart.Shell;

namespace FeatureRegistration
{
	internal class FeatureRegistrar
	{
		/// <summary>
		/// Called from CompareShellApp.InitializeFeatures after the base features are added; names
		/// are plain strings, so a misspelled name is not caught by the compiler.
		/// </summary>
		public static void RegisterFeatures(IFeaturesContainer container)
		{
			container.AddFeature("UserSettingsWizard");
			container.AddFeature("DocumentsCategories");
			container.AddFeature("CommonServicesModule");
			container.AddFeature("ConnectionCategoryModule");
			container.AddFeature("ImportLegacyCategories");
			container.AddFeature("Provider");
			container.AddFeature("DocumentOutline");
			container.AddFeature("ComparerScriptsFolder");
			container.AddFeature("DataComparer");
			container.AddFeature("DataComparerCommandLine");
			container.AddFeature("DataComparerToolBehavior");
			container.AddFeature("TextCompareModule");
			container.AddFeature("SchemaTools");
			container.AddFeature("SchemaToolsCmd");
			container.AddFeature("SchemaExportImport");
			container.AddFeature("ExecuteScript");
			container.AddFeature("ExecuteScriptCmd");
			container.AddFeature("DataExportImportModule");
			container.AddFeature("DataEditorModule");
			container.AddFeature("DataGrid");
			container.AddFeature("ExecutionHistory");
			container.AddFeature("ExtendedDisplayInterval");
			container.AddFeature("ExportToCsv");
			container.AddFeature("SecurityManager");
			ExecutionListener.RegisterMiniToolFeatures(container);
			SqlComplete.RegisterMiniToolFeatures(container);
		}
	}
}
