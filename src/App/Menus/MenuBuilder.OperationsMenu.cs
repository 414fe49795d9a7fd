/*
 * Builds a nested menu of operations as MenuElement objects from global state: the current user's
 * flag table, the running edition and version number, the option list, the site name and stored
 * parameters. Build fills one root element in a fixed order of blocks, and each block is guarded
 * by its own checks. Several blocks decide whether to draw a separator from
 * mainMenu.SubItems.Count or from a local flag set by an earlier block, so moving a block changes
 * the grouping of the ones after it. Items that appear together and share a click handler are told
 * apart by their Tag. The method shares no state beyond the globals it reads and the root it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikUi;
using TorlevikUi._BaseClasses;
using TorlevikController;
using TorlevikUi.Forms;
using TorlevikUi.Forms.Gescom;
namespace App.Menus
{
	static partial class MenuBuilder
	{
		/// <summary>
		/// A new root is created on every call, so changes to the user, edition or options appear
		/// only in a menu built afterwards. The documents submenu and the global reporting item are
		/// added with no user or option gate, so the returned root is never empty.
		/// </summary>
		static MenuElement Build()
		{
			// The root's text comes from _Divers.Iif_langue, given the current Globals.Langue and
			// three looked-up strings. Nearly every label below follows the same pattern, and some
			// use GlobalSettings.PrimaryText in place of Globals.Langue.
			MenuElement mainMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(20651), StringTable.Lookup(20680), StringTable.Lookup(20693)));
			// The whole cash and sales block needs this user flag to be true and the module check
			// below to pass. When either fails, Build skips straight to the later blocks, which
			// test the same flag again on their own.
			if( Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(20708) ] ) == true ) {
				if( _Divers.IsModuleAruba( StringTable.Lookup(29829) ) == true ) {
					// Enabled is the inverse of a user flag, so a true flag greys the item out.
					// Most items below use this inverted test, while some read the flag directly,
					// so that a true value enables them.
					MenuElement cashStateItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(29842), StringTable.Lookup(29863), StringTable.Lookup(29874)), _Divers.ImageFromResource(StringTable.Lookup(29887)), null, new EventHandler(OpenGescomCashStateForm));
					cashStateItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(29918) ] );
					// This item is shown only on version 860 or later. When it is hidden it still
					// sits in SubItems, so the separator logic further down has to test the
					// version itself.
					MenuElement cashStatusItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(29933), StringTable.Lookup(29974), StringTable.Lookup(29999)), StringTable.Lookup(30030), null, new EventHandler(OpenGescomCashStatusForm));
					cashStatusItem.Enabled = IsFlagOff( StringTable.Lookup(30077) );
					cashStatusItem.Visible = Globals.TorlevikVersion >= 860;
					// This submenu has no click handler of its own. Its children are created only
					// while it is enabled, so a disabled submenu is left empty rather than holding
					// disabled children.
					MenuElement primaryMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30094), StringTable.Lookup(30113), StringTable.Lookup(30146)), _Divers.ImageFromResource(StringTable.Lookup(30177)), null, null);
					primaryMenu.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(30192) ] );
					if( primaryMenu.Enabled == true ) {
						// EXPERT and PRO get three children and every other edition gets two. The
						// first two tags are the same lookups in both branches, so the shared
						// handler receives the same tag for a given position whatever the edition;
						// only the labels differ.
						if( Globals.TorlevikAppl == TorlevikAppl.EXPERT || Globals.TorlevikAppl == TorlevikAppl.PRO ) {
							MenuElement primaryFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30207), StringTable.Lookup(30238), StringTable.Lookup(30275)), "", null, new EventHandler(RunGescomTaggedPrimary));
							primaryFirstItem.Tag = StringTable.Lookup(30298);
							MenuElement primarySecondItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30311), StringTable.Lookup(30342), StringTable.Lookup(30383)), "", null, new EventHandler(RunGescomTaggedPrimary));
							primarySecondItem.Tag = StringTable.Lookup(30404);
							MenuElement primaryThirdItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30415), StringTable.Lookup(30434), StringTable.Lookup(30451)), "", null, new EventHandler(RunGescomTaggedPrimary));
							primaryThirdItem.Tag = StringTable.Lookup(30464);
							primaryMenu.SubItems.AddRange(new BaseItem[]{primaryFirstItem,primarySecondItem,primaryThirdItem});
						}
						else {
							MenuElement primaryAltFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30477), StringTable.Lookup(30496), StringTable.Lookup(30515)), "", null, new EventHandler(RunGescomTaggedPrimary));
							primaryAltFirstItem.Tag = StringTable.Lookup(30298);
							MenuElement primaryAltSecondItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30524), StringTable.Lookup(30543), StringTable.Lookup(30566)), "", null, new EventHandler(RunGescomTaggedPrimary));
							primaryAltSecondItem.Tag = StringTable.Lookup(30404);
							primaryMenu.SubItems.AddRange(new BaseItem[]{primaryAltFirstItem,primaryAltSecondItem});
						}
					}
					// BeginGroup draws a separator line before this submenu, which splits it from
					// the items above it.
					MenuElement secondaryMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30573), StringTable.Lookup(30606), StringTable.Lookup(30655)), StringTable.Lookup(30700), null, null);
					secondaryMenu.BeginGroup = true;
					secondaryMenu.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(30717) ] );
					if( secondaryMenu.Enabled == true ) {
						// This follows the same split as the primary submenu. EXPERT and PRO get
						// four children with a separator before the third, other editions get two,
						// and the first two tags are again shared between the branches.
						if( Globals.TorlevikAppl == TorlevikAppl.EXPERT || Globals.TorlevikAppl == TorlevikAppl.PRO ) {
							MenuElement secondaryFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30732), StringTable.Lookup(30763), StringTable.Lookup(30792)), "", null, new EventHandler(RunGescomTaggedSecondary));
							secondaryFirstItem.Tag = StringTable.Lookup(30843);
							MenuElement secondarySecondItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30850), StringTable.Lookup(30869), StringTable.Lookup(30898)), "", null, new EventHandler(RunGescomTaggedSecondary));
							secondarySecondItem.Tag = StringTable.Lookup(30925);
							MenuElement secondaryThirdItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30932), StringTable.Lookup(30971), StringTable.Lookup(31000)), "", null, new EventHandler(RunGescomTaggedSecondary));
							secondaryThirdItem.Tag = StringTable.Lookup(31051);
							secondaryThirdItem.BeginGroup = true;
							MenuElement secondaryFourthItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31058), StringTable.Lookup(31085), StringTable.Lookup(31114)), "", null, new EventHandler(RunGescomTaggedSecondary));
							secondaryFourthItem.Tag = StringTable.Lookup(31137);
							secondaryMenu.SubItems.AddRange(new BaseItem[]{secondaryFirstItem,secondarySecondItem,secondaryThirdItem,secondaryFourthItem});
						}
						else {
							MenuElement secondaryAltFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31144), StringTable.Lookup(31163), StringTable.Lookup(31174)), "", null, new EventHandler(RunGescomTaggedSecondary));
							secondaryAltFirstItem.Tag = StringTable.Lookup(30843);
							MenuElement secondaryAltSecondItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31211), StringTable.Lookup(31218), StringTable.Lookup(31229)), "", null, new EventHandler(RunGescomTaggedSecondary));
							secondaryAltSecondItem.Tag = StringTable.Lookup(30925);
							secondaryMenu.SubItems.AddRange(new BaseItem[]{secondaryAltFirstItem,secondaryAltSecondItem});
						}
					}
					// This submenu is offered in every edition. Its two children have separate
					// handlers, so they carry no Tag.
					MenuElement encashmentsMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31238), StringTable.Lookup(31285), StringTable.Lookup(31340)), StringTable.Lookup(31397), null, null);
					encashmentsMenu.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(31422) ] );
					if( encashmentsMenu.Enabled == true ) {
						MenuElement encashmentsFullItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31437), StringTable.Lookup(31446), StringTable.Lookup(31473)), "", null, new EventHandler(OnEncashmentsFull));
						MenuElement encashmentsSummaryItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31490), StringTable.Lookup(31505), StringTable.Lookup(31530)), "", null, new EventHandler(OnEncashmentsSummary));
						encashmentsMenu.SubItems.AddRange(new BaseItem[]{encashmentsFullItem,encashmentsSummaryItem});
					}
					// tertiaryMenu stays null when neither branch creates it. That null decides
					// which of the two AddRange calls below runs, so no null entry is ever added
					// to the root.
					MenuElement tertiaryMenu = null;
					// In EXPERT and PRO this is a submenu of two tagged children, and the second
					// child reuses the three label lookups of primaryThirdItem. In other editions
					// it becomes a single clickable item that carries the first child's tag.
					if( Globals.TorlevikAppl == TorlevikAppl.EXPERT || Globals.TorlevikAppl == TorlevikAppl.PRO ) {
						tertiaryMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31547), StringTable.Lookup(31582), StringTable.Lookup(31627)), "", null, null);
						tertiaryMenu.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(31662) ] );
						if( tertiaryMenu.Enabled == true ) {
							MenuElement tertiaryFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31677), StringTable.Lookup(31688), StringTable.Lookup(31705)), "", null, new EventHandler(RunGescomTaggedTertiary));
							tertiaryFirstItem.Tag = StringTable.Lookup(31718);
							MenuElement tertiarySecondItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(30415), StringTable.Lookup(30434), StringTable.Lookup(30451)), "", null, new EventHandler(RunGescomTaggedTertiary));
							tertiarySecondItem.Tag = StringTable.Lookup(31721);
							tertiaryMenu.SubItems.AddRange(new BaseItem[]{tertiaryFirstItem,tertiarySecondItem});
						}
					}
					else {
						// This pair of checks (site name not equal to a looked-up value, option
						// not listed) recurs later and also gates the order, deliveries and
						// transfer entries.
						if( Globals.TorlevikNomSite != StringTable.Lookup(31724) ) {
							if( ! Globals.TorlevikOptions.Contains( StringTable.Lookup(31735) ) ) {
								tertiaryMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31547), StringTable.Lookup(31582), StringTable.Lookup(31627)), "", null, new EventHandler(RunGescomTaggedTertiary));
								tertiaryMenu.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(31662) ] );
								tertiaryMenu.Tag = StringTable.Lookup(31718);
							}
						}
					}
					// The array order fixes the display order: cash state, cash status, primary,
					// secondary, encashments and then, when it was built, the tertiary entry.
					if( tertiaryMenu != null ) {
						mainMenu.SubItems.AddRange(new BaseItem[]{cashStateItem,cashStatusItem,primaryMenu,secondaryMenu,encashmentsMenu,tertiaryMenu});
					}
					else {
						mainMenu.SubItems.AddRange(new BaseItem[]{cashStateItem,cashStatusItem,primaryMenu,secondaryMenu,encashmentsMenu});
					}
					// The opening and closing items share one handler and are set apart by the
					// enum value in Tag. A positive Globals.CashDrawer swaps in a different label,
					// while zero or a negative value keeps the constructor text.
					MenuElement cashOpeningItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31742), StringTable.Lookup(31785), StringTable.Lookup(31812)), StringTable.Lookup(31851), null, new EventHandler(OpenGescomCashOpeningClosingForm));
					if( Globals.CashDrawer > 0 ) {
						cashOpeningItem.Text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(31882), StringTable.Lookup(31921), StringTable.Lookup(31954));
					}
					cashOpeningItem.Enabled = IsFlagOff( StringTable.Lookup(31993) );
					cashOpeningItem.Visible = Globals.TorlevikVersion >= 860;
					cashOpeningItem.Tag = GescomCashOpeningClosingForm.GescomCashOpeningClosingEnum.Opening;
					// Exactly one of this item and externalFormFirstItem starts the group. At this
					// point the list already holds five or six items, so Count is above zero and
					// only the version decides. From 860 on, this visible item takes the
					// separator.
					cashOpeningItem.BeginGroup = mainMenu.SubItems.Count > 0 && Globals.TorlevikVersion >= 860;
					MenuElement externalFormFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(32010), StringTable.Lookup(32035), StringTable.Lookup(32070)), _Divers.ImageFromResource(StringTable.Lookup(32101)), null, new EventHandler(OnExternalFormArrayClick));
					externalFormFirstItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32116) ] );
					// The handler receives an object array. In both external-form items the second
					// and third elements are the same lookup.
					externalFormFirstItem.Tag = new object[]{StringTable.Lookup(32131), StringTable.Lookup(32248), StringTable.Lookup(32248)};
					// This is the mirror of the test on cashOpeningItem. For example, version 850
					// hides the opening item and puts the separator here, while version 860 puts
					// it on the opening item and leaves this one without.
					externalFormFirstItem.BeginGroup = mainMenu.SubItems.Count > 0 && Globals.TorlevikVersion < 860;
					MenuElement externalFormSecondItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(32271), StringTable.Lookup(32300), StringTable.Lookup(32333)), _Divers.ImageFromResource(StringTable.Lookup(32366)), null, new EventHandler(OnExternalFormArrayClick));
					externalFormSecondItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32379) ] );
					externalFormSecondItem.Tag = new object[]{StringTable.Lookup(32131), StringTable.Lookup(32394), StringTable.Lookup(32394)};
					// Like the opening item, this item is hidden below version 860 and gets
					// another label when CashDrawer is positive. It closes the group, so it sets
					// no BeginGroup.
					MenuElement cashClosingItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(32421), StringTable.Lookup(32464), StringTable.Lookup(32493)), StringTable.Lookup(32532), null, new EventHandler(OpenGescomCashOpeningClosingForm));
					if( Globals.CashDrawer > 0 ) {
						cashClosingItem.Text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(32563), StringTable.Lookup(32602), StringTable.Lookup(32637));
					}
					cashClosingItem.Enabled = IsFlagOff( StringTable.Lookup(32676) );
					cashClosingItem.Visible = Globals.TorlevikVersion >= 860;
					cashClosingItem.Tag = GescomCashOpeningClosingForm.GescomCashOpeningClosingEnum.Closing;
					mainMenu.SubItems.AddRange(new BaseItem[]{cashOpeningItem,externalFormFirstItem,externalFormSecondItem,cashClosingItem});
					// This records whether the EXPERT/PRO branch already added a subscriptions
					// submenu, so that the fallback after the branch does not add a second
					// subscriptions entry.
					bool subscriptionsAdded = false;
					if( Globals.TorlevikAppl == TorlevikAppl.EXPERT || Globals.TorlevikAppl == TorlevikAppl.PRO ) {
						// This lets the preparations item skip its own separator when the
						// countermarks item just above it has already started a group.
						bool countermarksAdded = false;
						// The countermarks item appears only when the billing engine's
						// FieldListPieds holds this key.
						if( Globals.EngineBillingV.FieldListPieds.ContainsKey( StringTable.Lookup(32693) ) ) {
							MenuElement countermarksItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(32712), StringTable.Lookup(32755), StringTable.Lookup(32798)), "", null, new EventHandler(OnCountermarksGeneration));
							countermarksItem.BeginGroup = true;
							// Enabled needs both user flags to be true. They are read directly
							// here, not inverted.
							countermarksItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32841) ] ) && Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32856) ] );
							mainMenu.SubItems.Add(countermarksItem);
							countermarksAdded = true;
						}
						MenuElement preparationsItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(32871), StringTable.Lookup(32936), StringTable.Lookup(33005)), "", null, new EventHandler(OnPreparationsOrdering));
						// With countermarks present, the separator sits above countermarks and
						// preparations joins that group. Without countermarks, preparations opens
						// the group itself.
						preparationsItem.BeginGroup = !countermarksAdded;
						preparationsItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32856) ] );
						MenuElement ordersDeliveryItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33066), StringTable.Lookup(33123), StringTable.Lookup(33182)), "", null, new EventHandler(OnOrdersDelivery));
						// The item is enabled only when the first flag is false and the second is
						// true. For example, flags false and true give enabled, while true and
						// true give disabled.
						ordersDeliveryItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(33237) ] ) && Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32841) ] );
						// This stays null unless the option is listed. The null selects which
						// AddRange call below runs, so a missing fourth item leaves no gap in the
						// menu.
						MenuElement fourthBillingItem = null;
						if( Globals.TorlevikOptions.Contains( StringTable.Lookup(33252) ) ) {
							fourthBillingItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33263), StringTable.Lookup(33304), StringTable.Lookup(33345)), "", null, new EventHandler(RunFourthBillingOperation));
							fourthBillingItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(33384) ] );
						}
						MenuElement deliveriesInvoicingMenu = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33405), StringTable.Lookup(33446), StringTable.Lookup(33489)), "", null, null);
						// The children are created only when the submenu is enabled, and each is
						// also gated by its own user flag. They use the same pair of tags as the
						// subscriptions and maintenance children further down.
						deliveriesInvoicingMenu.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(33534) ] );
						if( deliveriesInvoicingMenu.Enabled == true ) {
							MenuElement deliveriesFirstItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33549), StringTable.Lookup(33568), StringTable.Lookup(33583)), "", null, new EventHandler(OnDeliveriesInvoicing));
							deliveriesFirstItem.Tag = StringTable.Lookup(31718);
							deliveriesFirstItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32841) ] );
							MenuElement deliveriesSecondItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33598), StringTable.Lookup(33617), StringTable.Lookup(33642)), "", null, new EventHandler(OnDeliveriesInvoicing));
							deliveriesSecondItem.Tag = StringTable.Lookup(31721);
							deliveriesSecondItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32856) ] );
							deliveriesInvoicingMenu.SubItems.AddRange(new BaseItem[]{deliveriesFirstItem,deliveriesSecondItem});
						}
						if( fourthBillingItem == null ) {
							mainMenu.SubItems.AddRange(new BaseItem[]{preparationsItem,ordersDeliveryItem,deliveriesInvoicingMenu});
						}
						else {
							mainMenu.SubItems.AddRange(new BaseItem[]{preparationsItem,ordersDeliveryItem,fourthBillingItem,deliveriesInvoicingMenu});
						}
						// Here subscriptions is a submenu whose two tagged children reuse the
						// deliveries labels. Setting subscriptionsAdded stops the single-item
						// fallback below from adding a duplicate.
						if( Globals.TorlevikOptions.Contains( StringTable.Lookup(20989) ) ) {
							MenuElement subscriptionsMenu = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33667), StringTable.Lookup(33692), StringTable.Lookup(33717)), "", null, null);
							MenuElement subscriptionsFirstItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33549), StringTable.Lookup(33568), StringTable.Lookup(33583)), "", null, new EventHandler(OnSubscriptionsGeneration));
							subscriptionsFirstItem.Tag = StringTable.Lookup(31718);
							subscriptionsFirstItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32841) ] );
							MenuElement subscriptionsSecondItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33598), StringTable.Lookup(33617), StringTable.Lookup(33642)), "", null, new EventHandler(OnSubscriptionsGeneration));
							subscriptionsSecondItem.Tag = StringTable.Lookup(31721);
							subscriptionsSecondItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32856) ] );
							subscriptionsMenu.SubItems.AddRange(new BaseItem[]{subscriptionsFirstItem,subscriptionsSecondItem});
							mainMenu.SubItems.Add(subscriptionsMenu);
							subscriptionsAdded = true;
						}
					}
					else if( Globals.TorlevikNomSite != StringTable.Lookup(31724) ) {
						if( ! Globals.TorlevikOptions.Contains( StringTable.Lookup(31735) ) ) {
							MenuElement ordersDeliveryAltItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33740), StringTable.Lookup(33777), StringTable.Lookup(33820)), "", null, new EventHandler(OnOrdersDelivery));
							ordersDeliveryAltItem.BeginGroup = true;
							ordersDeliveryAltItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(33237) ] ) && Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32841) ] );
							MenuElement deliveriesInvoicingItem = new MenuElement(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(33405), StringTable.Lookup(33446), StringTable.Lookup(33489)), "", null, new EventHandler(OnDeliveriesInvoicing));
							deliveriesInvoicingItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(33534) ] );
							deliveriesInvoicingItem.Tag = StringTable.Lookup(31718);
							// The &= keeps the item disabled if the inverted flag above already
							// disabled it. It ends up enabled only when the first flag is false
							// and the second is true.
							deliveriesInvoicingItem.Enabled &= Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32841) ] );
							mainMenu.SubItems.AddRange(new BaseItem[]{ordersDeliveryAltItem,deliveriesInvoicingItem});
						}
					}
					// The fallback runs when no subscriptions submenu was added, which covers
					// every edition except EXPERT and PRO. It still needs the option to be listed.
					// In EXPERT or PRO without the option, both this test and the inner one fail,
					// so nothing is added.
					if( ! subscriptionsAdded ) {
						if( Globals.TorlevikOptions.Contains( StringTable.Lookup(20989) ) ) {
							MenuElement subscriptionsItem = new MenuElement(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(33667), StringTable.Lookup(33692), StringTable.Lookup(33717)), "", null, new EventHandler(OnSubscriptionsGeneration));
							subscriptionsItem.Tag = StringTable.Lookup(31718);
							subscriptionsItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32841) ] );
							mainMenu.SubItems.Add(subscriptionsItem);
						}
					}
				}
			}
			// This is set when the countermarks shortcut below is added, so that the restock item
			// that may follow does not draw a second separator.
			bool topCountermarksAdded = false;
			if( Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(20708) ] ) == true ) {
				// This block tests a different module lookup from the cash block, but uses the
				// same edition test and the same FieldListPieds key as countermarksItem.
				if( _Divers.IsModuleAruba( StringTable.Lookup(33859) ) == true ) {
					if( Globals.TorlevikAppl == TorlevikAppl.EXPERT || Globals.TorlevikAppl == TorlevikAppl.PRO ) {
						if( Globals.EngineBillingV.FieldListPieds.ContainsKey( StringTable.Lookup(32693) ) ) {
							// This is the only item here built with a delegate,
							// IsTopCountermarkWon passed as IsMenuElementEnabled, as the third
							// constructor argument instead of null. Enabled is still set from a
							// user flag two lines below.
							MenuElement topCountermarksItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(33872), StringTable.Lookup(33895), StringTable.Lookup(33914)), "", new IsMenuElementEnabled(IsTopCountermarkWon), new EventHandler(RunThirdBillingOperation));
							topCountermarksItem.BeginGroup = true;
							topCountermarksItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32856) ] );
							mainMenu.SubItems.Add(topCountermarksItem);
							topCountermarksAdded = true;
						}
					}
				}
			}
			// This runs the same user flag and module tests as the cash block a second time. Its
			// items land after any top countermarks item.
			if( Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(20708) ] ) == true ) {
				if( _Divers.IsModuleAruba( StringTable.Lookup(29829) ) == true ) {
					if( Globals.TorlevikAppl == TorlevikAppl.EXPERT || Globals.TorlevikAppl == TorlevikAppl.PRO ) {
						MenuElement restockItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(33939), StringTable.Lookup(33954), StringTable.Lookup(33985)), _Divers.ImageFromResource(StringTable.Lookup(34024)), null, new EventHandler(OpenGescomRestockForm));
						restockItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34043) ] ) && Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32856) ] );
						// For example, EXPERT with the billing key present adds the countermarks
						// item with a separator, so restock follows it without one. Without the
						// key, restock opens its own group.
						restockItem.BeginGroup = !topCountermarksAdded;
						mainMenu.SubItems.Add(restockItem);
					}
					// When the site and option checks pass, a transfer submenu is added. When the
					// site name equals the lookup, the else-if below offers a single fixed action
					// instead, unless another option is listed. A site that differs but has the
					// first option listed gets neither entry.
					if( Globals.TorlevikNomSite != StringTable.Lookup(31724) ) {
						if( ! Globals.TorlevikOptions.Contains( StringTable.Lookup(31735) ) ) {
							MenuElement transferMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(34060), StringTable.Lookup(34115), StringTable.Lookup(34160)), _Divers.ImageFromResource(StringTable.Lookup(34195)), null, null);
							transferMenu.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34216) ] );
							// The separator is drawn only outside EXPERT and PRO. In those
							// editions the restock item just above already opens the group.
							transferMenu.BeginGroup = Globals.TorlevikAppl != TorlevikAppl.EXPERT && Globals.TorlevikAppl != TorlevikAppl.PRO;
							// The submenu is added to the root before its children exist. The
							// children follow only when it is enabled, the same rule the other
							// submenus use.
							mainMenu.SubItems.Add(transferMenu);
							if( transferMenu.Enabled == true ) {
								MenuElement transferFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(13319), StringTable.Lookup(13319), StringTable.Lookup(34233), StringTable.Lookup(13319)), "", null, new EventHandler(OnShowTransferNew));
								transferFirstItem.Tag = 0;
								transferFirstItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34252) ] );
								// Tags 0, 3 and 2 are ints. The last two equal the number passed
								// to xFunctions.xLibTypeDoc for their own label, so each label
								// stays in step with its tag.
								MenuElement transferSecondItem = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(302), 3, Globals.Langue), "", null, new EventHandler(OnShowTransferNew));
								transferSecondItem.Tag = 3;
								transferSecondItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34269) ] );
								transferSecondItem.BeginGroup = true;
								MenuElement transferThirdItem = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(302), 2, Globals.Langue), "", null, new EventHandler(OnShowTransferNew));
								transferThirdItem.Tag = 2;
								transferThirdItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34286) ] );
								transferMenu.SubItems.AddRange(new BaseItem[]{transferFirstItem,transferSecondItem,transferThirdItem});
							}
						}
					}
					else if( ! Globals.TorlevikOptions.Contains( StringTable.Lookup(34303) ) ) {
						MenuElement fixedActionOneItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(34310), StringTable.Lookup(34351), StringTable.Lookup(34398)), _Divers.ImageFromResource(StringTable.Lookup(34195)), null, new EventHandler(RunGescomFixedActionOne));
						fixedActionOneItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34043) ] );
						fixedActionOneItem.BeginGroup = true;
						mainMenu.SubItems.Add(fixedActionOneItem);
					}
					if( ! Globals.TorlevikOptions.Contains( StringTable.Lookup(34303) ) ) {
						if( ! Globals.TorlevikOptions.Contains( StringTable.Lookup(31735) ) ) {
							// Inventory needs both options to be absent. When the site name
							// differs, the transfer submenu was just added under the same option
							// checks, so inventory joins its group. When the name matches,
							// inventory starts a group of its own.
							MenuElement inventoryMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(34445), StringTable.Lookup(34468), StringTable.Lookup(34495)), _Divers.ImageFromResource(StringTable.Lookup(34518)), null, null);
							inventoryMenu.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34541) ] );
							inventoryMenu.BeginGroup = Globals.TorlevikNomSite == StringTable.Lookup(31724);
							mainMenu.SubItems.Add(inventoryMenu);
							if( inventoryMenu.Enabled == true ) {
								// Tags 0 and 1 match the numbers given to xFunctions.xLibTypeDoc.
								// The third child carries tag 9, has a separator, and reuses the
								// first child's user flag.
								MenuElement inventoryFirstItem = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(34558), 0, Globals.Langue), "", null, new EventHandler(OnInventoryActionClick));
								inventoryFirstItem.Tag = 0;
								inventoryFirstItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34561) ] );
								MenuElement inventorySecondItem = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(34558), 1, Globals.Langue), "", null, new EventHandler(OnInventoryActionClick));
								inventorySecondItem.Tag = 1;
								inventorySecondItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34578) ] );
								MenuElement inventoryThirdItem = new MenuElement(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(34595), StringTable.Lookup(34618), StringTable.Lookup(34655)), "", null, new EventHandler(OnInventoryActionClick));
								inventoryThirdItem.Tag = 9;
								inventoryThirdItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(34561) ] );
								inventoryThirdItem.BeginGroup = true;
								inventoryMenu.SubItems.AddRange(new BaseItem[]{inventoryFirstItem,inventorySecondItem,inventoryThirdItem});
							}
						}
					}
					// && binds tighter than ||, so this reads as two halves. The first is:
					// accounting available, user flag false, and edition not MINI_STOCK, PRO or
					// POINT_DE_VENTE. The second is: accounting unavailable, external accounting
					// unsupported, and the same edition exclusions. For example, available plus
					// flag false plus EXPERT gives the booking item, while PRO fails both halves
					// and falls to the else-if.
					if( Globals.TorlevikComptaAvailable == true && ( ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(27890) ] ) && ( Globals.TorlevikAppl != TorlevikAppl.MINI_STOCK && ( Globals.TorlevikAppl != TorlevikAppl.PRO && Globals.TorlevikAppl != TorlevikAppl.POINT_DE_VENTE ))) || ! Globals.TorlevikComptaAvailable && ( ! Globals.Main.IsExternalAccountingSupportedByMajuro() && Globals.TorlevikAppl != TorlevikAppl.MINI_STOCK ) && ( Globals.TorlevikAppl != TorlevikAppl.PRO && Globals.TorlevikAppl != TorlevikAppl.POINT_DE_VENTE ) ) {
						MenuElement bookingItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(34696), StringTable.Lookup(34737), StringTable.Lookup(34782)), StringTable.Lookup(20898), null, new EventHandler(OnBookingClicked));
						bookingItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(20935) ] );
						bookingItem.Tag = StringTable.Lookup(20952);
						bookingItem.BeginGroup = true;
						mainMenu.SubItems.Add(bookingItem);
					}
					else if( Globals.Main.IsExternalAccountingSupportedByMajuro() == true ) {
						MenuElement externalAccountingItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(34696), StringTable.Lookup(34737), StringTable.Lookup(34782)), StringTable.Lookup(20898), null, new EventHandler(RunExternalAccountingQuery));
						externalAccountingItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(20935) ] );
						externalAccountingItem.Tag = StringTable.Lookup(20952);
						externalAccountingItem.BeginGroup = true;
						mainMenu.SubItems.Add(externalAccountingItem);
					}
				}
			}
			if( Globals.TorlevikOptions.Contains( StringTable.Lookup(34837) ) ) {
				if( Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(20708) ] ) == true ) {
					if( Globals.EngineBillingV.FieldListPieds.ContainsKey( StringTable.Lookup(34844) ) ) {
						MenuElement secondBillingItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(34861), StringTable.Lookup(34908), StringTable.Lookup(34967)), "", null, new EventHandler(RunSecondBillingOperation));
						// From here on, each block tests its own option outside the cash block. If
						// none of the blocks above added anything, Count is 0 and this item starts
						// without a separator.
						secondBillingItem.BeginGroup = mainMenu.SubItems.Count > 0;
						mainMenu.SubItems.Add(secondBillingItem);
					}
				}
			}
			if( Globals.TorlevikOptions.Contains( StringTable.Lookup(27918) ) ) {
				if( _Divers.IsCrmForUser() == true ) {
					MenuElement crmFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(27925), StringTable.Lookup(10697), StringTable.Lookup(10676)), _Divers.ImageFromResource(StringTable.Lookup(27942)), null, new EventHandler(OnExternalFormArrayClick));
					// These are two-element arrays, while the document items pass three elements,
					// and both reach the same OnExternalFormArrayClick handler.
					crmFirstItem.Tag = new object[]{StringTable.Lookup(27963), StringTable.Lookup(28042)};
					crmFirstItem.BeginGroup = mainMenu.SubItems.Count > 0;
					MenuElement crmSecondItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(28073), StringTable.Lookup(28084), StringTable.Lookup(28095)), _Divers.ImageFromResource(StringTable.Lookup(28108)), null, new EventHandler(OnExternalFormArrayClick));
					crmSecondItem.Tag = new object[]{StringTable.Lookup(28121), StringTable.Lookup(28194)};
					mainMenu.SubItems.AddRange(new BaseItem[]{crmFirstItem,crmSecondItem});
				}
			}
			if( Globals.TorlevikOptions.Contains( StringTable.Lookup(28219) ) ) {
				// The label and image string here are plain lookups, not passed through
				// _Divers.Iif_langue. Once its option is listed, the submenu is filled and added
				// whatever the user flags are.
				MenuElement istatMenu = new MenuElement(StringTable.Lookup(28230), StringTable.Lookup(28249), null, null);
				istatMenu.BeginGroup = mainMenu.SubItems.Count > 0;
				MenuElement istatFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(28268), StringTable.Lookup(28289), StringTable.Lookup(28314)), "", null, new EventHandler(OpenIstatDataFormFirstMode));
				MenuElement istatSecondItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(28337), StringTable.Lookup(28354), StringTable.Lookup(28375)), "", null, new EventHandler(OpenIstatDataFormSecondMode));
				istatMenu.SubItems.AddRange(new BaseItem[]{istatFirstItem,istatSecondItem});
				// The third child needs version 850 or later and any edition other than ALL_DOC.
				// Unlike most items, it is enabled when its user flag is true.
				if( Globals.TorlevikVersion >= 850 ) {
					if( Globals.TorlevikAppl != TorlevikAppl.ALL_DOC ) {
						MenuElement fixedActionTwoItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(35016), StringTable.Lookup(35041), StringTable.Lookup(35070)), "", null, new EventHandler(RunGescomFixedActionTwo));
						fixedActionTwoItem.BeginGroup = true;
						fixedActionTwoItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(35109) ] );
						istatMenu.SubItems.Add(fixedActionTwoItem);
					}
				}
				mainMenu.SubItems.Add(istatMenu);
			}
			if( Globals.TorlevikOptions.Contains( StringTable.Lookup(35128) ) ) {
				if( Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(20708) ] ) == true ) {
					MenuElement firstBillingItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(35135), StringTable.Lookup(35176), StringTable.Lookup(35223)), StringTable.Lookup(35270), null, new EventHandler(RunFirstBillingOperation));
					firstBillingItem.BeginGroup = mainMenu.SubItems.Count > 0;
					firstBillingItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(35109) ] );
					// The key is checked before Params is indexed, and an empty value is skipped.
					// Only a non-empty stored value goes through _Divers.ToShortcut and is passed
					// with the item to Globals.Main.PlaceTouchesMajuro.
					if( Globals.Params.ContainsKey( StringTable.Lookup(35297) ) ) {
						if( Globals.Params[ StringTable.Lookup(35297) ] != string.Empty ) {
							Globals.Main.PlaceTouchesMajuro(_Divers.ToShortcut(Globals.Params[ StringTable.Lookup(35297) ]), firstBillingItem);
						}
					}
					mainMenu.SubItems.Add(firstBillingItem);
				}
			}
			// This submenu is always added, with no user or option gate on the submenu itself.
			// Only its children are enabled or disabled by user flags.
			MenuElement documentsMenu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(28392), StringTable.Lookup(28411), StringTable.Lookup(28438)), _Divers.ImageFromResource(StringTable.Lookup(28463)), null, null);
			documentsMenu.BeginGroup = mainMenu.SubItems.Count > 0;
			MenuElement documentsFirstItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(28488), StringTable.Lookup(28497), StringTable.Lookup(28508)), "", null, new EventHandler(OnExternalFormArrayClick));
			documentsFirstItem.Tag = new object[]{StringTable.Lookup(28527), StringTable.Lookup(28604), StringTable.Lookup(28649)};
			documentsFirstItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(28664) ] );
			MenuElement documentsSecondItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(28685), StringTable.Lookup(28685), StringTable.Lookup(28694)), "", null, new EventHandler(OnExternalFormArrayClick));
			documentsSecondItem.Tag = new object[]{StringTable.Lookup(28527), StringTable.Lookup(28709), StringTable.Lookup(28754)};
			documentsSecondItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(28769) ] );
			MenuElement documentsThirdItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(28790), StringTable.Lookup(28803), StringTable.Lookup(28818)), "", null, new EventHandler(OnExternalFormArrayClick));
			documentsThirdItem.Tag = new object[]{StringTable.Lookup(28527), StringTable.Lookup(28831), StringTable.Lookup(28872)};
			documentsThirdItem.Enabled = ! Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(28883) ] );
			documentsMenu.SubItems.AddRange(new BaseItem[]{documentsFirstItem,documentsSecondItem,documentsThirdItem});
			// Version 830 or later adds a fourth child. Its label is a plain lookup, and the same
			// lookup is also the third element of its tag array.
			if( Globals.TorlevikVersion >= 830 ) {
				MenuElement documentsFourthItem = new MenuElement(StringTable.Lookup(28904), "", null, new EventHandler(OnExternalFormArrayClick));
				documentsFourthItem.Tag = new object[]{StringTable.Lookup(28527), StringTable.Lookup(28925), StringTable.Lookup(28904)};
				documentsFourthItem.Enabled = IsFlagOff( StringTable.Lookup(28976) );
				documentsMenu.SubItems.Add(documentsFourthItem);
			}
			mainMenu.SubItems.Add(documentsMenu);
			// This mirrors the subscriptions layout: a two-child submenu in EXPERT and PRO and a
			// single tagged item otherwise. Both need the option and a separate user flag to be
			// true, and both always start a group.
			if( Globals.TorlevikOptions.Contains( StringTable.Lookup(20989) ) ) {
				if( Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(27903) ] ) == true ) {
					if( Globals.TorlevikAppl == TorlevikAppl.EXPERT || Globals.TorlevikAppl == TorlevikAppl.PRO ) {
						MenuElement maintenanceMenu = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(35312), StringTable.Lookup(35363), StringTable.Lookup(35408)), "", null, null);
						maintenanceMenu.BeginGroup = true;
						MenuElement maintenanceFirstItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33549), StringTable.Lookup(33568), StringTable.Lookup(33583)), "", null, new EventHandler(OnSubscriptionsMaintenance));
						maintenanceFirstItem.Tag = StringTable.Lookup(31718);
						maintenanceFirstItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32841) ] );
						MenuElement maintenanceSecondItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(33598), StringTable.Lookup(33617), StringTable.Lookup(33642)), "", null, new EventHandler(OnSubscriptionsMaintenance));
						maintenanceSecondItem.Tag = StringTable.Lookup(31721);
						maintenanceSecondItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32856) ] );
						maintenanceMenu.SubItems.AddRange(new BaseItem[]{maintenanceFirstItem,maintenanceSecondItem});
						mainMenu.SubItems.Add(maintenanceMenu);
					}
					else {
						MenuElement maintenanceItem = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(35312), StringTable.Lookup(35363), StringTable.Lookup(35408)), "", null, new EventHandler(OnSubscriptionsMaintenance));
						maintenanceItem.BeginGroup = true;
						maintenanceItem.Tag = StringTable.Lookup(31718);
						maintenanceItem.Enabled = Convert.ToBoolean( Globals.CurrentUser[ StringTable.Lookup(32841) ] );
						mainMenu.SubItems.Add(maintenanceItem);
					}
				}
			}
			// This needs version 840 or later and Globals.McdAvailable to be true. The item always
			// starts its own group.
			if( Globals.TorlevikVersion >= 840 ) {
				if( Globals.McdAvailable == true ) {
					MenuElement mcdItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(35455), StringTable.Lookup(35518), StringTable.Lookup(35569)), StringTable.Lookup(35604), null, new EventHandler(OpenMcdForm));
					mcdItem.BeginGroup = true;
					mcdItem.Enabled = IsFlagOff( StringTable.Lookup(35619) );
					mainMenu.SubItems.Add(mcdItem);
				}
			}
			// This item is always added with a separator, so every built menu ends either with it
			// or with the conditional reporting item below it.
			MenuElement reportingGlobalItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(28997), StringTable.Lookup(29040), StringTable.Lookup(28997)), "", null, new EventHandler(RunReportingDocumGlobal));
			reportingGlobalItem.BeginGroup = true;
			reportingGlobalItem.Enabled = IsFlagOff( StringTable.Lookup(35636) );
			mainMenu.SubItems.Add(reportingGlobalItem);
			// This reuses the option tested for secondBillingItem and also needs version 850 or
			// later.
			if( Globals.TorlevikOptions.Contains( StringTable.Lookup(34837) ) && Globals.TorlevikVersion >= 850 ) {
				MenuElement reportingItem = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(35653), StringTable.Lookup(35670), StringTable.Lookup(35693)), StringTable.Lookup(35714), null, new EventHandler(RunReportingDo));
				reportingItem.BeginGroup = true;
				reportingItem.Enabled = IsFlagOff( StringTable.Lookup(35745) );
				mainMenu.SubItems.Add(reportingItem);
			}
			return mainMenu;
		}
	}
}
