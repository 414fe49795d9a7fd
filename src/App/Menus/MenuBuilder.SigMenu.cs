/*
 * Rebuilds the shared side menu from scratch for one record list, the sig passed in, whose Module
 * value decides which extra entries appear. Most entries share OnMenuItemClick as click handler
 * and carry a MenuTag holding the sig, a command string from StringTable and the owner window
 * handle, so one handler can dispatch on the tag, while callbacks such as IsMenuEnabled decide
 * their enabled state. In the sort-order submenu, the entry whose key equals currentOrder is
 * checked. Once every entry is added, the sig receives the finished menu through OnMenuUpdated.
 */
using System;
using DevComponents.DotNetBar;
using TorlevikUi;
using TorlevikUi._BaseClasses;
using TorlevikUi.Sig;

namespace App.Menus
{
	internal static partial class MenuBuilder
	{
		/// <summary>
		/// Returns the text of the current language among three table entries
		/// </summary>
		private static string Localized(int firstId, int secondId, int thirdId)
		{
			// C# evaluates all three arguments first, so every ID is looked up even though
			// Iif_langue keeps only one of the texts.
			return _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(firstId), StringTable.Lookup(secondId), StringTable.Lookup(thirdId));
		}

		/// <summary>
		/// Fills the side menu with the commands of a record list
		/// </summary>
		internal static void BuildSigMenu(Sig sig, string currentOrder, IntPtr ownerHandle)
		{
			// sideMenu is a field of the partial class that every call reuses; clearing it first
			// keeps entries of the previously shown list from piling up, and Enabled is reset
			// whatever state it was left in.
			sideMenu.Text = sig.Caption[Globals.Langue];
			sideMenu.SubItems.Clear();
			sideMenu.Enabled = true;

			// Each command entry follows one pattern: localized caption, resource image, enable
			// callback, click handler, then a MenuTag whose command string the handler reads, and
			// often a Ctrl shortcut.
			MenuElement firstItem = new MenuElement(Localized(71489, 71502, 71519), _Divers.ImageFromResource(StringTable.Lookup(71532)), new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
			firstItem.Tag = new MenuTag(sig, StringTable.Lookup(71551), ownerHandle);
			firstItem.Shortcuts.Add(eShortcut.CtrlL);

			MenuElement secondItem = new MenuElement(Localized(71564, 71573, 71586), _Divers.ImageFromResource(StringTable.Lookup(71607)), new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
			secondItem.Tag = new MenuTag(sig, StringTable.Lookup(71628), ownerHandle);
			secondItem.Shortcuts.Add(eShortcut.CtrlR);

			// The sort-order entry only holds children, so it has no click handler and an empty
			// command; its children are added further down, after it is already in sideMenu.
			MenuElement orderMenu = new MenuElement(Localized(71637, 71646, 71663), _Divers.ImageFromResource(StringTable.Lookup(71674)), new IsMenuElementEnabled(IsMenuEnabled), null);
			orderMenu.Tag = new MenuTag(sig, "", ownerHandle);
			// BeginGroup starts a new visual group before this entry, which DotNetBar shows as a
			// separator.
			orderMenu.BeginGroup = true;
			orderMenu.Shortcuts.Add(eShortcut.CtrlT);

			MenuElement fourthItem = new MenuElement(Localized(71693, 71708, 71727), _Divers.ImageFromResource(StringTable.Lookup(71744)), new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
			fourthItem.Tag = new MenuTag(sig, StringTable.Lookup(71763), ownerHandle);
			fourthItem.BeginGroup = true;
			fourthItem.Shortcuts.Add(eShortcut.CtrlI);

			MenuElement fifthItem = new MenuElement(Localized(71776, 71817, 71864), _Divers.ImageFromResource(StringTable.Lookup(71909)), new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
			fifthItem.Tag = new MenuTag(sig, StringTable.Lookup(71936), ownerHandle);

			sideMenu.SubItems.AddRange(new BaseItem[] { firstItem, secondItem, orderMenu, fourthItem, fifthItem });

			// This entry is added only when one parameter value equals a fixed table entry and the
			// list is the GEN module; both strings are compared with ordinal string equality.
			if (Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582) && sig.Module == _SigEnum.GEN)
			{
				// An empty string is passed instead of a resource image, so this entry shows no
				// icon.
				MenuElement generalItem = new MenuElement(Localized(71957, 72038, 72123), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
				generalItem.Tag = new MenuTag(sig, StringTable.Lookup(72198), ownerHandle);
				sideMenu.SubItems.Add(generalItem);
			}

			// The filter entry uses HasActiveFilter as its enable callback instead of
			// IsMenuEnabled, so its state follows that check alone.
			MenuElement filterItem = new MenuElement(Localized(72231, 72256, 72283), _Divers.ImageFromResource(StringTable.Lookup(72312)), new IsMenuElementEnabled(HasActiveFilter), new EventHandler(OnMenuItemClick));
			filterItem.Tag = new MenuTag(sig, StringTable.Lookup(72341), ownerHandle);

			// IDs 72364 appear as both first and third argument, so two of the three languages
			// show the same caption.
			MenuElement seventhItem = new MenuElement(Localized(72364, 72383, 72364), _Divers.ImageFromResource(StringTable.Lookup(72404)), new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
			seventhItem.Tag = new MenuTag(sig, StringTable.Lookup(72417), ownerHandle);
			seventhItem.BeginGroup = true;
			seventhItem.Shortcuts.Add(eShortcut.CtrlD);

			MenuElement eighthItem = new MenuElement(Localized(72428, 72441, 72460), _Divers.ImageFromResource(StringTable.Lookup(72481)), new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
			eighthItem.Tag = new MenuTag(sig, StringTable.Lookup(72492), ownerHandle);
			eighthItem.Shortcuts.Add(eShortcut.CtrlE);

			// These three are appended after the optional GEN entry, so that entry, when present,
			// sits between the first five and these.
			sideMenu.SubItems.AddRange(new BaseItem[] { filterItem, seventhItem, eighthItem });

			// Sort orders
			MenuElement firstOrder;
			// Outside STOCK, the tag command is prefix 72546 + Letter1 + suffix 72557, while the
			// checked test compares currentOrder with Letter1 + suffix only, so currentOrder must
			// hold the key without that prefix.
			if (sig.Module != _SigEnum.STOCK)
			{
				firstOrder = new MenuElement(Localized(72501, 72516, 72531), "", null, new EventHandler(OnMenuItemClick));
				firstOrder.Tag = new MenuTag(sig, StringTable.Lookup(72546) + sig.Letter1 + StringTable.Lookup(72557), ownerHandle);
				firstOrder.Checked = currentOrder == sig.Letter1 + StringTable.Lookup(72557);
			}
			else
			{
				// STOCK lists use fixed keys instead of ones built from Letter1, and the tag
				// command and the checked key are two separate table entries.
				firstOrder = new MenuElement(Localized(72566, 72595, 72626), "", null, new EventHandler(OnMenuItemClick));
				firstOrder.Tag = new MenuTag(sig, StringTable.Lookup(72657), ownerHandle);
				firstOrder.Checked = currentOrder == StringTable.Lookup(72684);
			}
			orderMenu.SubItems.Add(firstOrder);

			// Adds the three indexed orders 1 to 3; for index 2 the key is Letter1 + entry 72701 +
			// "2", and the tag puts prefix 72546 in front of it.
			for (int index = 1; index <= 3; index++)
			{
				bool orderEnabled = true;
				// orderEnabled starts true and is passed by ref, so BuildSigCaption can turn it
				// false, and the entry is then disabled on the next lines.
				MenuElement indexOrder = new MenuElement(BuildSigCaption(sig, index, ref orderEnabled), "", null, new EventHandler(OnMenuItemClick));
				indexOrder.Tag = new MenuTag(sig, StringTable.Lookup(72546) + sig.Letter1 + StringTable.Lookup(72701) + index.ToString(), ownerHandle);
				indexOrder.Checked = currentOrder == sig.Letter1 + StringTable.Lookup(72701) + index.ToString();
				indexOrder.Enabled = orderEnabled;
				orderMenu.SubItems.Add(indexOrder);
			}

			// For STOCK this extra order sits after the three indexed orders and before the last
			// one.
			if (sig.Module == _SigEnum.STOCK)
			{
				MenuElement stockOrder = new MenuElement(Localized(72710, 72741, 72772), "", null, new EventHandler(OnMenuItemClick));
				stockOrder.Tag = new MenuTag(sig, StringTable.Lookup(72805), ownerHandle);
				stockOrder.Checked = currentOrder == StringTable.Lookup(72880);
				orderMenu.SubItems.Add(stockOrder);
			}

			// The last order is added for every module and follows the same prefix-plus-key
			// pattern as the indexed ones.
			MenuElement lastOrder = new MenuElement(Localized(72945, 72956, 72967), "", null, new EventHandler(OnMenuItemClick));
			lastOrder.Tag = new MenuTag(sig, StringTable.Lookup(72546) + sig.Letter1 + StringTable.Lookup(72980), ownerHandle);
			lastOrder.Checked = currentOrder == sig.Letter1 + StringTable.Lookup(72980);
			orderMenu.SubItems.Add(lastOrder);

			// Accounting
			if (sig.Module == _SigEnum.CLI || sig.Module == _SigEnum.FOU || sig.Module == _SigEnum.GEN)
			{
				// The && short-circuits, so the user's column is read and converted only when the
				// availability flag is true.
				if (Globals.TorlevikComptaAvailable && Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(27890)]))
				{
					MenuElement accountingItem = new MenuElement(Localized(72987, 73024, 73065), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
					accountingItem.Tag = new MenuTag(sig, StringTable.Lookup(73106), ownerHandle);
					accountingItem.BeginGroup = true;
					sideMenu.SubItems.Add(accountingItem);
				}
			}

			// These entries use RunExternalAccountingQuery and a plain string tag rather than a
			// MenuTag, so that handler reads the tag as a string; for a CLI list the tag is "CLI"
			// followed by entry 73268, since enum ToString yields the member name.
			if (Globals.Main.IsExternalAccountingSupportedByMajuro())
			{
				MenuElement externalItem = new MenuElement(Localized(73131, 73172, 73219), "", null, new EventHandler(RunExternalAccountingQuery));
				externalItem.BeginGroup = true;
				externalItem.Tag = sig.Module.ToString() + StringTable.Lookup(73268);
				sideMenu.SubItems.Add(externalItem);
				if (sig.Module == _SigEnum.CLI)
				{
					MenuElement externalCustomerItem = new MenuElement(Localized(73283, 73346, 73391), "", null, new EventHandler(RunExternalAccountingQuery));
					externalCustomerItem.Tag = StringTable.Lookup(23420);
					sideMenu.SubItems.Add(externalCustomerItem);
				}
			}

			// STOCK lists get one entry always and up to three more, each behind its own
			// condition.
			if (sig.Module == _SigEnum.STOCK)
			{
				MenuElement stockItem = new MenuElement(Localized(73440, 73467, 73498), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
				stockItem.Tag = new MenuTag(sig, StringTable.Lookup(73535), ownerHandle);
				stockItem.BeginGroup = true;
				sideMenu.SubItems.Add(stockItem);

				// Contains here is a substring test on the settings comment text.
				if (GlobalSettings.Comment.Contains(StringTable.Lookup(37194)))
				{
					MenuElement commentItem = new MenuElement(Localized(73552, 73621, 73690), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
					commentItem.Tag = new MenuTag(sig, StringTable.Lookup(73749), ownerHandle);
					sideMenu.SubItems.Add(commentItem);
				}

				// This entry appears only when the version value is at least 850, and its enabled
				// state comes from IsMenuEnabledIfNotRestricted.
				if (Globals.TorlevikVersion >= 850)
				{
					MenuElement restrictedItem = new MenuElement(Localized(73774, 73817, 73876), "", new IsMenuElementEnabled(IsMenuEnabledIfNotRestricted), new EventHandler(OnMenuItemClick));
					restrictedItem.Tag = new MenuTag(sig, StringTable.Lookup(73935), ownerHandle);
					sideMenu.SubItems.Add(restrictedItem);
				}

				// Both admin entries need both conditions and take their enabled state from
				// IsMenuEnabledForAdmin.
				if (GlobalSettings.Comment.Contains(StringTable.Lookup(73958)) && _Divers.IsModuleAruba(StringTable.Lookup(33859)))
				{
					MenuElement firstAdminItem = new MenuElement(Localized(73965, 74024, 74087), "", new IsMenuElementEnabled(IsMenuEnabledForAdmin), new EventHandler(OnMenuItemClick));
					firstAdminItem.Tag = new MenuTag(sig, StringTable.Lookup(74134), ownerHandle);
					firstAdminItem.BeginGroup = true;

					MenuElement secondAdminItem = new MenuElement(Localized(74161, 74190, 74223), "", new IsMenuElementEnabled(IsMenuEnabledForAdmin), new EventHandler(OnMenuItemClick));
					secondAdminItem.Tag = new MenuTag(sig, StringTable.Lookup(74252), ownerHandle);

					sideMenu.SubItems.AddRange(new BaseItem[] { firstAdminItem, secondAdminItem });
				}
			}

			// REP lists get three commands, then a submenu whose parent has no click handler but
			// still carries a command in its tag.
			if (sig.Module == _SigEnum.REP)
			{
				MenuElement firstRepItem = new MenuElement(Localized(74273, 74342, 74409), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
				firstRepItem.Tag = new MenuTag(sig, StringTable.Lookup(74466), ownerHandle);
				firstRepItem.BeginGroup = true;
				sideMenu.SubItems.Add(firstRepItem);

				MenuElement secondRepItem = new MenuElement(Localized(74485, 74524, 74577), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
				secondRepItem.Tag = new MenuTag(sig, StringTable.Lookup(74632), ownerHandle);
				sideMenu.SubItems.Add(secondRepItem);

				MenuElement thirdRepItem = new MenuElement(Localized(74651, 74690, 74731), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
				thirdRepItem.Tag = new MenuTag(sig, StringTable.Lookup(74778), ownerHandle);
				thirdRepItem.BeginGroup = true;
				sideMenu.SubItems.Add(thirdRepItem);

				MenuElement repSubMenu = new MenuElement(Localized(74817, 74856, 74897), "", new IsMenuElementEnabled(IsMenuEnabled), null);
				repSubMenu.Tag = new MenuTag(sig, StringTable.Lookup(74936), ownerHandle);
				repSubMenu.BeginGroup = true;

				MenuElement firstRepSubItem = new MenuElement(Localized(31677, 74957, 74972), "", null, new EventHandler(OnMenuItemClick));
				firstRepSubItem.Tag = new MenuTag(sig, StringTable.Lookup(74987), ownerHandle);

				MenuElement secondRepSubItem = new MenuElement(Localized(75018, 75039, 75058), "", null, new EventHandler(OnMenuItemClick));
				secondRepSubItem.Tag = new MenuTag(sig, StringTable.Lookup(75087), ownerHandle);

				repSubMenu.SubItems.AddRange(new BaseItem[] { firstRepSubItem, secondRepSubItem });
				sideMenu.SubItems.Add(repSubMenu);
			}

			// The GEN entry comes after any accounting and external entries, which keeps its place
			// in the menu.
			if (sig.Module == _SigEnum.GEN)
			{
				MenuElement generalAccountItem = new MenuElement(Localized(75126, 75169, 75218), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
				generalAccountItem.Tag = new MenuTag(sig, StringTable.Lookup(75263), ownerHandle);
				generalAccountItem.BeginGroup = true;
				sideMenu.SubItems.Add(generalAccountItem);
			}

			// Switching to another list
			if (sig.Module == _SigEnum.PROSP || sig.Module == _SigEnum.CONTACT)
			{
				// The switch menu only groups children, so it has no enable callback, click
				// handler or tag.
				MenuElement switchMenu = new MenuElement(Localized(75284, 75315, 75350), "", null, null);
				switchMenu.BeginGroup = true;
				// Walks every _SigEnum value, skipping None, the current module and any module for
				// which SigByModule returns null.
				foreach (_SigEnum module in Enum.GetValues(typeof(_SigEnum)))
				{
					if (module == _SigEnum.None || module == sig.Module)
					{
						continue;
					}
					Sig otherSig = _SigsStatic.SigByModule(module);
					if (otherSig == null)
					{
						continue;
					}
					string rightColumn = otherSig.Module.ToString() + StringTable.Lookup(75377);
					bool allowed = true;
					// A module is refused only when the user row has its right column and that
					// value converts to false; a missing column leaves it allowed.
					if (Globals.CurrentUser.Table.Columns.Contains(rightColumn) && !Convert.ToBoolean(Globals.CurrentUser[rightColumn]))
					{
						allowed = false;
					}
					// A refused module gets no enable callback and Enabled false, so it stays
					// greyed out.
					MenuElement switchItem = new MenuElement(otherSig.Caption[Globals.Langue], "", allowed ? new IsMenuElementEnabled(IsMenuEnabled) : null, new EventHandler(OnMenuItemClick));
					// The tag keeps the current sig and names the target in the command; switching
					// from PROSP to CONTACT gives entry 75386 followed by "CONTACT".
					switchItem.Tag = new MenuTag(sig, StringTable.Lookup(75386) + otherSig.Module.ToString(), ownerHandle);
					switchItem.Enabled = allowed;
					switchMenu.SubItems.Add(switchItem);
				}
				sideMenu.SubItems.Add(switchMenu);
			}

			// Optional features
			if (Globals.TorlevikOptions.Contains(StringTable.Lookup(43578)) && sig.FieldList.ContainsKey(sig.Letter1 + StringTable.Lookup(75401)))
			{
				MenuElement optionItem = new MenuElement(Localized(75418, 75453, 75492), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
				optionItem.Tag = new MenuTag(sig, StringTable.Lookup(75531), ownerHandle);
				optionItem.BeginGroup = true;
				sideMenu.SubItems.Add(optionItem);
			}

			if (Globals.TorlevikOptions.Contains(StringTable.Lookup(27918)) && sig.FieldList.ContainsKey(sig.Letter1 + StringTable.Lookup(75550)))
			{
				MenuElement firstOptionItem = new MenuElement(Localized(75559, 75592, 75625), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
				firstOptionItem.Tag = new MenuTag(sig, StringTable.Lookup(75656), ownerHandle);
				firstOptionItem.BeginGroup = true;

				MenuElement secondOptionItem = new MenuElement(Localized(75677, 75702, 75741), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
				secondOptionItem.Tag = new MenuTag(sig, StringTable.Lookup(75778), ownerHandle);

				sideMenu.SubItems.AddRange(new BaseItem[] { firstOptionItem, secondOptionItem });

				// Checked only inside the option block above, and only when the folder list exists
				// and the sig has the matching field.
				if (Globals.ListMultiDossiers != null && sig.FieldList.ContainsKey(sig.Letter1 + StringTable.Lookup(75801)))
				{
					MenuElement multiFolderItem = new MenuElement(Localized(75818, 75871, 75926), "", new IsMenuElementEnabled(IsMenuEnabled), new EventHandler(OnMenuItemClick));
					multiFolderItem.Tag = new MenuTag(sig, StringTable.Lookup(75979), ownerHandle);
					multiFolderItem.BeginGroup = true;
					sideMenu.SubItems.Add(multiFolderItem);
				}
			}

			// Called last so the sig sees the finished menu with every entry already in place.
			sig.OnMenuUpdated(sideMenu);
		}
	}
}
