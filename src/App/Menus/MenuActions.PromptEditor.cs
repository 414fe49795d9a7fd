/*
 * Shows the prompt editor as an external form from a component path, then finds that form among
 * the open forms, brings it to the front and returns it, or returns null.
 */
using System.Windows.Forms;
using TorlevikUi.Interfaces;

namespace App.Menus
{
	static partial class MenuActions
	{
		private static IPromptEditorForm OpenPromptEditor()
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			string componentPath;

			// A non-empty configured path takes priority. Otherwise the component is looked up
			// beside the executing assembly's file.
			if (TorlevikUi.Globals.PathOnC != "")
				componentPath = TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(TorlevikUi.Globals.PathOnC)) + StringTable.Lookup(54330);
			else
				componentPath = TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(assembly.Location)) + StringTable.Lookup(54330);

			TorlevikUi.Globals.Main.ShowExternalForm(componentPath, StringTable.Lookup(54367), StringTable.Lookup(54406));

			var promptEditor = default(IPromptEditorForm);

			// The first open form implementing the editor interface is activated and returned.
			// Null means no open form implements it.
			foreach (Form form in System.Windows.Forms.Application.OpenForms) {
				if (form is IPromptEditorForm) {
					form.Activate();
					promptEditor = (IPromptEditorForm)form;
					return promptEditor;
				}
			}

			return null;
		}
	}
}
