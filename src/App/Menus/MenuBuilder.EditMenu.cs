/*
 * Builds the Edit menu with three entries and supplies the enabled checks and click handlers
 * behind them. Each check and each handler looks up the topmost form through
 * GlobalSettings.MainForm.WonTopForm() and decides only from that form's type and state. The
 * enabled checks special-case SigForm (per-user permission column) and, for some entries, the
 * accounting bank forms (ForHistoric). Every other form is judged by whether it implements the
 * matching IEditMenu interface. Clicks are routed to that interface method and do nothing for any
 * other form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikComponents;
using TorlevikUi;
using TorlevikUi._BaseClasses;
using TorlevikUi.Forms.Sig;
using TorlevikUi.Interfaces;
using TorlevikUi.Forms.Accounting;

namespace App.Menus
{
	internal static partial class MenuBuilder
	{
		/// <summary>
		/// Only the first two entries get shortcuts (CtrlN, CtrlU). Each shortcut is added to the
		/// item and also passed with the item to Globals.Main.PlaceTouchesMajuro, while the third
		/// entry has neither.
		/// </summary>
		private static MenuElement BuildEditMenu()
			{
				MenuElement object_EditMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue,StringTable.Lookup(78881),StringTable.Lookup(78892),StringTable.Lookup(78911)));
				
				// Each entry pairs an IsMenuElementEnabled check with an EventHandler. The checks
				// ignore their MenuElement argument and read the current top form instead.
				MenuElement object_0 = new MenuElement(_Divers.Iif_langue(Globals.Langue,StringTable.Lookup(48275),StringTable.Lookup(78928),StringTable.Lookup(48299)),"",new IsMenuElementEnabled(IsEditMenuNewEnabled),new EventHandler(OnEditMenuNewClick));
				object_0.Shortcuts.Add(eShortcut.CtrlN);
				Globals.Main.PlaceTouchesMajuro(eShortcut.CtrlN,object_0);
				
				MenuElement object_1 = new MenuElement(_Divers.Iif_langue(Globals.Langue,StringTable.Lookup(78947),StringTable.Lookup(78966),StringTable.Lookup(78987)),"",new IsMenuElementEnabled(IsEditMenuDuplicateEnabled),new EventHandler(OnEditMenuDuplicateClick));
				object_1.Shortcuts.Add(eShortcut.CtrlU);
				Globals.Main.PlaceTouchesMajuro(eShortcut.CtrlU,object_1);
				
				MenuElement object_2 = new MenuElement(_Divers.Iif_langue(Globals.Langue,StringTable.Lookup(48314),StringTable.Lookup(48327),StringTable.Lookup(4162)),"",new IsMenuElementEnabled(IsEditMenuDeleteEnabled),new EventHandler(OnEditMenuDeleteClick));
				object_EditMenu.SubItems.AddRange(new BaseItem[]{object_0,object_1,object_2} );
				
				return object_EditMenu;
			}
		/// <summary>
		/// The type checks run in order and the first matching branch decides, so a SigForm never
		/// reaches the interface test at the end.
		/// </summary>
		private static bool IsEditMenuNewEnabled(MenuElement menuItem)
			{
				Form WonActiveForm = GlobalSettings.MainForm.WonTopForm();
				
				if(WonActiveForm == null){
					return false;}
				
				//sig form
				if(WonActiveForm is SigForm){
					SigForm Feuille = (SigForm)WonActiveForm;
					// For a SigForm, New stays disabled unless the form is in Ajouter mode and
					// ButtonFiltrer is hidden; only then is the user's permission consulted.
					if(Feuille.Mode != TorlevikUi.Forms.Sig.SigClasses.SigFormMode.Ajouter){
						return false;}
					if(Feuille.ButtonFiltrer.Visible){
						return false;}
					
					// The permission column name is the module name followed by a looked-up
					// suffix. If the current user's row has that column, its value converted to
					// bool decides; if the column is absent, the entry is enabled.
					string NomChampAccessComplet = Feuille.Sig.Module.ToString() + StringTable.Lookup(75377);
					if(Globals.CurrentUser.Table.Columns.Contains((NomChampAccessComplet))){
						return System.Convert.ToBoolean(Globals.CurrentUser[NomChampAccessComplet]);}
					else{
						return true;}
						}
				else if(WonActiveForm is AccountingBankVirementForm){
					AccountingBankVirementForm _AccountingBankVirementForm = (AccountingBankVirementForm)WonActiveForm;
					// A form showing historic data disables New, otherwise it is enabled.
					return !_AccountingBankVirementForm.ForHistoric;
				}
				
				else if(WonActiveForm is AccountingBankDomicilForm){
					AccountingBankDomicilForm _AccountingBankDomicilForm = (AccountingBankDomicilForm)WonActiveForm;
					return !_AccountingBankDomicilForm.ForHistoric;
				}
				
				else if(WonActiveForm is IEditMenuNew){
					return true;
				}
				else{
					return false;
				}
			}
		
		private static void OnEditMenuNewClick(object sender,System.EventArgs e)
			{
				Form WonActiveForm = GlobalSettings.MainForm.WonTopForm();
				
				if(WonActiveForm != null){
					if(WonActiveForm is IEditMenuNew){
						((IEditMenuNew)WonActiveForm).EditMenuNew();}
				}
			}
		/// <summary>
		/// Unlike New, the SigForm branch here checks only the permission column, with no mode or
		/// filter test. AccountingBankDomicilForm has no special case and falls through to the
		/// IEditMenuDelete test.
		/// </summary>
		private static bool IsEditMenuDeleteEnabled(MenuElement menuItem)
			{
				Form WonActiveForm = GlobalSettings.MainForm.WonTopForm();
				
				if(WonActiveForm == null){
					return false;}
				
				//sig form
				if(WonActiveForm is SigForm){
					SigForm form = (SigForm)WonActiveForm;
					
					string NomChampAccessComplet = form.Sig.Module.ToString() + StringTable.Lookup(75377);
					if(Globals.CurrentUser.Table.Columns.Contains((NomChampAccessComplet))){
						return System.Convert.ToBoolean(Globals.CurrentUser[NomChampAccessComplet]);}
					else{
						return true;}
						}
				else if(WonActiveForm is AccountingBankVirementForm){
					AccountingBankVirementForm _AccountingBankVirementForm = (AccountingBankVirementForm)WonActiveForm;
					return !_AccountingBankVirementForm.ForHistoric;
				}
				
				
				//cas normal
				else if(WonActiveForm is IEditMenuDelete){
					return true;
				}
				else{
					return false;
				}
			}
		
		private static void OnEditMenuDeleteClick(object sender,System.EventArgs e)
			{
				Form WonActiveForm = GlobalSettings.MainForm.WonTopForm();
				if(WonActiveForm != null){
					if(WonActiveForm is IEditMenuDelete){
						((IEditMenuDelete)WonActiveForm).EditMenuDelete();}
				}
			}
		/// <summary>
		/// Only SigForm is special-cased here; both accounting bank forms are judged by
		/// IEditMenuDuplicate alone.
		/// </summary>
		private static bool IsEditMenuDuplicateEnabled(MenuElement menuItem)
			{
				Form WonActiveForm = GlobalSettings.MainForm.WonTopForm();
				
				if(WonActiveForm == null){
					return false;}
				
				//sig form
				if(WonActiveForm is SigForm){
					SigForm form = (SigForm)WonActiveForm;
					
					string NomChampAccessComplet = form.Sig.Module.ToString() + StringTable.Lookup(75377);
					if(Globals.CurrentUser.Table.Columns.Contains((NomChampAccessComplet))){
						return System.Convert.ToBoolean(Globals.CurrentUser[NomChampAccessComplet]);}
					else{
						return true;}
						
				}
				
				//cas normal
				else if(WonActiveForm is IEditMenuDuplicate){
					return true;
				}
				else{
					return false;
				}
			}
		
		private static void OnEditMenuDuplicateClick(object sender,System.EventArgs e)
			{
				Form WonActiveForm = GlobalSettings.MainForm.WonTopForm();
				// The non-short-circuit & evaluates both operands, which is harmless here because
				// an is test on null yields false.
				if(WonActiveForm != null & WonActiveForm is IEditMenuDuplicate ){
					((IEditMenuDuplicate)WonActiveForm).EditMenuDuplicate();
				}
			}
	}
}
