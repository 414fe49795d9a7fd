/*
 * Builds a MenuElement whose entries are one item per allowed sig, followed by a fixed sequence of
 * further items. Each further item is added only when flags on Globals.CurrentUser, the
 * application kind, Globals.TorlevikOptions, the site name or other globals allow it. The method
 * takes no arguments and reads only globals. Its one side effect on class state is storing the
 * window item in the shared contextMenuItem field, which other members of this partial class can
 * reach. Most shortcuts are added to the item's own Shortcuts list and also registered with
 * Globals.Main.PlaceTouchesMajuro. The local beginGroup flag decides where separators fall between
 * the sig items and the items that follow them.
 */
namespace App.Menus
{
internal static partial class MenuBuilder
{

	// method
	private static TorlevikUi._BaseClasses.MenuElement CreateMainMenu()
{
	// Every caption in this method except the ticket item comes from Iif_langue, given
	// Globals.Langue and three StringTable entries.
	TorlevikUi._BaseClasses.MenuElement menu = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(80717), StringTable.Lookup(80734), StringTable.Lookup(80753)));
	menu.Name = StringTable.Lookup(76224);
	// beginGroup becomes true only once a sig item has been added. The first later item that reads
	// it copies it into BeginGroup and then clears it. This gives exactly one separator after the
	// sig block, and none at the top when no sig was allowed.
	bool beginGroup = false;

	// Items appear in the order of _SigsStatic.Sigs; sigs rejected by IsSigAllowed are skipped
	// without leaving a gap.
	foreach (TorlevikUi.Sig.Sig sig in TorlevikUi.Sig._SigsStatic.Sigs)
	{
		if (IsSigAllowed(sig))
		{
			// All sig items share the ShowSigFromMenu handler and the CanOpenSig enable check. The
			// Tag, which holds the sig's Module as text, is the only per-item value set beyond
			// caption and image.
			TorlevikUi._BaseClasses.MenuElement sigItem = new TorlevikUi._BaseClasses.MenuElement(sig.Caption[TorlevikUi.Globals.Langue], sig.Image16, new TorlevikUi._BaseClasses.IsMenuElementEnabled(CanOpenSig), new System.EventHandler(ShowSigFromMenu));
			sigItem.Tag = sig.Module.ToString();
			// Sigs whose ShortCutKey is None get neither a shortcut nor a PlaceTouchesMajuro
			// registration.
			if (sig.ShortCutKey != DevComponents.DotNetBar.eShortcut.None)
			{
				sigItem.Shortcuts.Add(sig.ShortCutKey);
				TorlevikUi.Globals.Main.PlaceTouchesMajuro(sig.ShortCutKey, sigItem);
			}
			menu.SubItems.Add(sigItem);
			beginGroup = true;
		}
	}

	// The same CurrentUser flag, key 20708, also gates the transfer, inventory and
	// serial-ref/billing blocks further down.
	if (System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20708)]))
	{
		TorlevikUi._BaseClasses.MenuElement historyFirst = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(80772), StringTable.Lookup(80809), StringTable.Lookup(80844)), StringTable.Lookup(80881), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenHistoryFirst));
		// Unlike the sig items, this item is created with a null enable delegate. Its Enabled
		// value is fixed here from the user flag at build time.
		historyFirst.Enabled = System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80908)]);
		historyFirst.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlH);
		TorlevikUi.Globals.Main.PlaceTouchesMajuro(DevComponents.DotNetBar.eShortcut.CtrlH, historyFirst);
		// Example: with two sigs allowed, beginGroup is true, so a separator precedes this item.
		// It then clears the flag, so later items in this chain add no second separator.
		historyFirst.BeginGroup = beginGroup;
		beginGroup = false;
		menu.SubItems.Add(historyFirst);

		// This item is added only for the NewLook and BahriV1 application kinds. It does not touch
		// beginGroup, because it always follows historyFirst.
		if (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.NewLook || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.BahriV1)
		{
			TorlevikUi._BaseClasses.MenuElement historySecond = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(80925), StringTable.Lookup(80962), StringTable.Lookup(81007)), StringTable.Lookup(81054), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenHistorySecond));
			historySecond.Enabled = System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81081)]);
			// The combined Windows Forms Keys bits for Alt and H are cast directly to an eShortcut
			// value. No named eShortcut member is used for it.
			DevComponents.DotNetBar.eShortcut altH = (DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.H);
			historySecond.Shortcuts.Add(altH);
			TorlevikUi.Globals.Main.PlaceTouchesMajuro(altH, historySecond);
			menu.SubItems.Add(historySecond);
		}

		if (TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(37194)))
		{
			TorlevikUi._BaseClasses.MenuElement historyThird = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(81098), StringTable.Lookup(81137), StringTable.Lookup(81176)), StringTable.Lookup(81219), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenHistoryThird));
			// This item is enabled by the same user flag, key 81081, as historySecond, but it has
			// no shortcut.
			historyThird.Enabled = System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81081)]);
			menu.SubItems.Add(historyThird);
		}
	}

	// The same test, compta available plus user flag 27890, also controls bookingSearch below.
	if (TorlevikUi.Globals.TorlevikComptaAvailable && System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27890)]))
	{
		TorlevikUi._BaseClasses.MenuElement historyFourth = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(81248), StringTable.Lookup(81287), StringTable.Lookup(81330)), StringTable.Lookup(81377), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenHistoryFourth));
		// The item is enabled if any one of the four user flags is true, and disabled only when
		// all four are false.
		historyFourth.Enabled = System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81406)])
			|| System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81427)])
			|| System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81448)])
			|| System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81469)]);
		historyFourth.BeginGroup = beginGroup;
		beginGroup = false;
		menu.SubItems.Add(historyFourth);
	}

	// All four conditions must hold. The site-name test and the option 31735 test reappear in the
	// serial-ref block and the inventory block.
	if (TorlevikUi.Globals.TorlevikAppl != TorlevikUi.TorlevikAppl.Langues
		&& System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20708)])
		&& TorlevikUi.Globals.TorlevikNomSite != StringTable.Lookup(31724)
		&& !TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(31735)))
	{
		TorlevikUi._BaseClasses.MenuElement transferHistory = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(81490), StringTable.Lookup(81565), StringTable.Lookup(81632)), "", (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenTransferHistory));
		// The item is disabled only when all four flags are true. Example: with three true and one
		// false, the conjunction is false, so Enabled is true.
		transferHistory.Enabled = !(System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(34216)])
			&& System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81689)])
			&& System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(34286)])
			&& System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(34269)]));
		transferHistory.BeginGroup = beginGroup;
		beginGroup = false;
		menu.SubItems.Add(transferHistory);
	}

	if (TorlevikUi._Divers.IsModuleAruba(StringTable.Lookup(29829))
		&& System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20708)])
		&& !TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(34303))
		&& !TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(31735)))
	{
		TorlevikUi._BaseClasses.MenuElement inventoryHistory = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(81706), StringTable.Lookup(81747), StringTable.Lookup(81794)), "", (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenInventoryHistory));
		// The item is enabled unless all three flags are true. For example, a single false flag is
		// enough to enable it.
		inventoryHistory.Enabled = !System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(34541)])
			|| !System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(34561)])
			|| !System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(34578)]);
		inventoryHistory.BeginGroup = beginGroup;
		beginGroup = false;
		menu.SubItems.Add(inventoryHistory);
	}

	// billingAdded records whether the billing item, which always starts a group, was added.
	// bookingSearch uses it to avoid a second separator.
	bool billingAdded = false;
	if (System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20708)]))
	{
		if (TorlevikUi.Globals.TorlevikNomSite != StringTable.Lookup(31724) && !TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(31735)))
		{
			TorlevikUi._BaseClasses.MenuElement serialRefFirst = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(81839), StringTable.Lookup(81876), StringTable.Lookup(81921)), "", (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenSerialRefHistoryFirst));
			// In NewLook and BahriV1, either user flag 80908 or 81081 enables the item. Other
			// application kinds check only 80908, the flag that also enables historyFirst.
			if (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.NewLook || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.BahriV1)
				serialRefFirst.Enabled = System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80908)]) || System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81081)]);
			else
				serialRefFirst.Enabled = System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80908)]);
			serialRefFirst.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlG);
			TorlevikUi.Globals.Main.PlaceTouchesMajuro(DevComponents.DotNetBar.eShortcut.CtrlG, serialRefFirst);
			// serialRefFirst is the last item that consumes beginGroup. If none of the earlier
			// chained items was added, the sig-block separator lands here.
			serialRefFirst.BeginGroup = beginGroup;
			beginGroup = false;
			menu.SubItems.Add(serialRefFirst);

			// serialRefSecond repeats serialRefFirst's enable rule but adds no shortcut and never
			// takes a separator.
			TorlevikUi._BaseClasses.MenuElement serialRefSecond = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(81960), StringTable.Lookup(81997), StringTable.Lookup(82038)), "", (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenSerialRefHistorySecond));
			if (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.NewLook || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.BahriV1)
				serialRefSecond.Enabled = System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80908)]) || System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81081)]);
			else
				serialRefSecond.Enabled = System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80908)]);
			menu.SubItems.Add(serialRefSecond);
		}

		// Billing is added whenever flag 20708 is set, even when the site/option test above
		// skipped the serial-ref items. Its enabled state comes from the IsPreviousWonEnabled
		// delegate instead of a value fixed now.
		TorlevikUi._BaseClasses.MenuElement billing = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82081), StringTable.Lookup(82120), StringTable.Lookup(82161)), "", new TorlevikUi._BaseClasses.IsMenuElementEnabled(IsPreviousWonEnabled), new System.EventHandler(RunBilling));
		billing.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlR);
		TorlevikUi.Globals.Main.PlaceTouchesMajuro(DevComponents.DotNetBar.eShortcut.CtrlR, billing);
		billing.BeginGroup = true;
		billingAdded = true;
		menu.SubItems.Add(billing);
	}

	if (TorlevikUi.Globals.TorlevikComptaAvailable && System.Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27890)]))
	{
		TorlevikUi._BaseClasses.MenuElement bookingSearch = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82204), StringTable.Lookup(82233), StringTable.Lookup(82266)), "", (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenBookingSearch));
		// Example: if billing was added, billingAdded is true, so no separator is drawn here;
		// billing already began the group. Without billing, this item starts its own group.
		bookingSearch.BeginGroup = !billingAdded;
		menu.SubItems.Add(bookingSearch);
	}

	// This item and everything after it, up to the manual entry, is added unconditionally. The
	// only exception is the ticket item.
	TorlevikUi._BaseClasses.MenuElement externalForms = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82303), StringTable.Lookup(82324), StringTable.Lookup(9085)), StringTable.Lookup(82349), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OnExternalFormArrayClick));
	// The click handler OnExternalFormArrayClick receives these two table strings through the
	// item's Tag as an object array.
	externalForms.Tag = new object[] { StringTable.Lookup(82378), StringTable.Lookup(82453) };
	externalForms.BeginGroup = true;
	externalForms.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlM);
	TorlevikUi.Globals.Main.PlaceTouchesMajuro(DevComponents.DotNetBar.eShortcut.CtrlM, externalForms);
	menu.SubItems.Add(externalForms);

	TorlevikUi._BaseClasses.MenuElement externalModal = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82482), StringTable.Lookup(82482), StringTable.Lookup(82493)), "", (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenExternalModal));
	externalModal.BeginGroup = true;
	menu.SubItems.Add(externalModal);

	// This item is assigned to the shared field instead of a local, and it has no click handler.
	// Whether it is enabled is left to the HasOwnedForms delegate.
	contextMenuItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82520), StringTable.Lookup(82537), StringTable.Lookup(82556)), "", new TorlevikUi._BaseClasses.IsMenuElementEnabled(HasOwnedForms), (System.EventHandler)null);
	menu.SubItems.Add(contextMenuItem);

	// The HasMultipleOwnedForms delegate governs this item's enabled state; it is not fixed at
	// build time.
	TorlevikUi._BaseClasses.MenuElement cycleWindows = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82571), StringTable.Lookup(82582), StringTable.Lookup(82595)), "", new TorlevikUi._BaseClasses.IsMenuElementEnabled(HasMultipleOwnedForms), new System.EventHandler(CycleWindowFocus));
	cycleWindows.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlF1);
	TorlevikUi.Globals.Main.PlaceTouchesMajuro(DevComponents.DotNetBar.eShortcut.CtrlF1, cycleWindows);
	menu.SubItems.Add(cycleWindows);

	// This item has no enable delegate and no explicit Enabled assignment.
	TorlevikUi._BaseClasses.MenuElement minimizeWindows = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82608), StringTable.Lookup(82633), StringTable.Lookup(82672)), "", (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(MinimizeBaseForms));
	menu.SubItems.Add(minimizeWindows);

	// The manual item exists only when Globals.VirtualUI is null; in that case F1 is not
	// registered at all.
	if (TorlevikUi.Globals.VirtualUI == null)
	{
		TorlevikUi._BaseClasses.MenuElement manual = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82701), StringTable.Lookup(82710), StringTable.Lookup(82719)), StringTable.Lookup(82728), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenManual));
		// File.Exists returns false rather than throwing for a missing, null or malformed path.
		// The check runs once, when the menu is built.
		manual.Enabled = System.IO.File.Exists(GetManualPath());
		manual.BeginGroup = true;
		manual.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F1);
		TorlevikUi.Globals.Main.PlaceTouchesMajuro(DevComponents.DotNetBar.eShortcut.F1, manual);
		menu.SubItems.Add(manual);
	}

	TorlevikUi._BaseClasses.MenuElement webSite = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82745), StringTable.Lookup(82782), StringTable.Lookup(82811)), StringTable.Lookup(82854), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OpenWebSite));
	menu.SubItems.Add(webSite);

	// A null or empty IdTicketing leaves out the ticket item. Its caption is a single table
	// string, not language-switched.
	if (!string.IsNullOrEmpty(TorlevikUi.Globals.IdTicketing))
	{
		TorlevikUi._BaseClasses.MenuElement ticket = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(82883), StringTable.Lookup(82898), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(SendTicketEmail));
		menu.SubItems.Add(ticket);
	}

	TorlevikUi._BaseClasses.MenuElement info = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(82921), StringTable.Lookup(82950), StringTable.Lookup(82971)), StringTable.Lookup(83012), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(ShowInfoForm));
	menu.SubItems.Add(info);

	// The handler is attached after every item exists, so it can act on the finished SubItems each
	// time the popup is about to show.
	menu.PopupShowing += new System.EventHandler(PopulateWindowMenu);
	return menu;
}
}
}
