/*
 * Builds a booking menu from one database call, plus click handlers that act on the clicked item's
 * Tag. BuildBookingMenu runs a composed query through Api.Zselect and reads two result tables. It
 * splits the rows of each table by a type number from 1 to 4 and shapes each type's entry by how
 * many rows match. Every actionable item carries a Tag whose first character is the type digit and
 * whose rest is a row code or a code list. The handlers split that Tag back apart to open booking,
 * sequence, history or matching views.
 */
namespace App.Menus {
  using System;
  using TorlevikUi;
  using TorlevikApi;
  using System.Text;
  using TorlevikUi._BaseClasses;
  using System.Data;
  using DevComponents.DotNetBar;
  using TorlevikController;
  using TorlevikUi.Forms.Booking;
  internal static partial class MenuBuilder {
    /// <summary>
    /// Returns the root element even when the query fails, so callers always get a menu. It is then
    /// only a title with no sub-items.
    /// </summary>
    private static MenuElement BuildBookingMenu() {
      var menu = new MenuElement(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(76243), StringTable.Lookup(76262), StringTable.Lookup(76283)));
      // Fills a looked-up template with string.Format. The two CurrentUser and Params fragments
      // are only spliced in when their source value is non-empty, so an empty value adds nothing
      // to the query.
      var sql = string.Format(StringTable.Lookup(76304) + Api.Iif(Globals.CurrentUser[StringTable.Lookup(36366)].ToString() != "", StringTable.Lookup(36385) + Globals.CurrentUser[StringTable.Lookup(36366)].ToString() + StringTable.Lookup(36438), "") + StringTable.Lookup(36449), GlobalSettings.PrimaryText, Globals.CurrentUser[StringTable.Lookup(36496)], (Globals.Params[StringTable.Lookup(36509)] == "" ? "" : StringTable.Lookup(36530) + Globals.Params[StringTable.Lookup(36509)] + StringTable.Lookup(19773)));
      // Joins the query to a copy of itself in which one token has already been replaced. The
      // replace on the next line then only reaches the first half. Swapping these two steps would
      // give both halves the same replacement.
      sql = sql + StringTable.Lookup(76612) + sql.Replace(StringTable.Lookup(76621), StringTable.Lookup(76638));
      sql = sql.Replace(StringTable.Lookup(76621), StringTable.Lookup(76725));
      var type = Api.Zselect(GlobalSettings.ServerAddress, sql);
      // Both tables are read below, Tables[0] for the first section and Tables[1] for the second.
      // With fewer than two tables nothing can be built.
      if ((type == null) || (type.Tables.Count < 2)) return menu;
      // The handlers read the type from Tag.Substring(0, 1). That only works while numeroType
      // stays a single digit.
      for (var numeroType = 1; numeroType <= 4; numeroType++) {
        var qui = type.Tables[0].Select(StringTable.Lookup(36544) + numeroType.ToString());
        // Collapses a type into one sequence item when it has more rows than a positive threshold
        // parameter. For example, with a threshold of 5, seven rows give one item, and five rows
        // fall through to the cases below.
        if ((qui.Length > 1) && (Globals.Params.ContainsKey(StringTable.Lookup(36555))) && (Api.ValSafeInt(Globals.Params[StringTable.Lookup(36555)]) > 0) && (qui.Length > Api.ValSafeInt(Globals.Params[StringTable.Lookup(36555)]))) {
          var mainMenu = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(37113), numeroType, Globals.Langue), StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(36629), (IsMenuElementEnabled)null, HandleSeqMenuClick);
          // Builds a separator-delimited list of code plus label for every row. HandleSeqMenuClick
          // passes it, minus the type digit, to Dialogs.AskSeqForMenu.
          var result = new StringBuilder(StringTable.Lookup(36576));
          foreach (var q in qui)
            result.Append(q[StringTable.Lookup(36579)].ToString() + q[StringTable.Lookup(29423)].ToString() + StringTable.Lookup(36576));
          mainMenu.Tag = numeroType.ToString() + result.ToString();
          menu.SubItems.Add(mainMenu);
          // The collapsed item gives no per-row entries. Each row that yields a non-zero value
          // from _Divers.ToShortcut is instead registered through PlaceTouchesMajuro with a hidden
          // element, which still opens that row through HandleBookingItemClick.
          foreach (var type3 in type.Tables[0].Select(StringTable.Lookup(36544) + numeroType.ToString())) {
            var shortcut = _Divers.ToShortcut(type3[StringTable.Lookup(36594)].ToString().TrimEnd());
            if (shortcut != 0)
              Globals.Main.PlaceTouchesMajuro(shortcut, new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(37113), numeroType, Globals.Langue), "", (IsMenuElementEnabled)null, HandleBookingItemClick, true) { Tag = numeroType.ToString() + type3[StringTable.Lookup(36579)].ToString().TrimEnd() });
          }
          continue;
        }
        // A type with no rows still gets a disabled entry, so all four types always appear in this
        // section.
        if (qui.Length == 0) {
          var item = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(37113), numeroType, Globals.Langue), StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(36629), (IsMenuElementEnabled)null, null);
          item.Enabled = false;
          menu.SubItems.Add(item);
          continue;
        }
        if (qui.Length == 1) {
          // Enabled comes from a per-type boolean column of CurrentUser, built from the same
          // prefix plus the type digit.
          var item = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(37113), numeroType, Globals.Langue), StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(36629), (IsMenuElementEnabled)null, HandleBookingItemClick) { Tag = numeroType.ToString() + qui[0][StringTable.Lookup(36579)].ToString().TrimEnd(), Enabled = System.Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(75377)]) };
          // The row's value is registered only when the user may use this type.
          if (item.Enabled) Globals.Main.PlaceTouchesMajuro(_Divers.ToShortcut(qui[0][StringTable.Lookup(36594)].ToString().TrimEnd()), item);
          menu.SubItems.Add(item);
          continue;
        }
        {
          // Has no click handler of its own; it is only a parent for one child per row.
          var item = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(37113), numeroType, Globals.Langue), StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(36629), (IsMenuElementEnabled)null, null) { Enabled = System.Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(75377)]) };
          // Children are only added when the parent is enabled, so a disabled type shows as an
          // empty parent.
          if (item.Enabled) foreach (var q in qui) {
              var libelle = q[StringTable.Lookup(29423)].ToString().TrimEnd();
              // The caption is the trimmed code, followed by the separator and label only when the
              // label is non-empty.
              var qual = new MenuElement(q[StringTable.Lookup(36579)].ToString().TrimEnd() + (libelle == "" ? "" : StringTable.Lookup(36613) + libelle), "", (IsMenuElementEnabled)null, HandleBookingItemClick) { Tag = numeroType.ToString() + q[StringTable.Lookup(36579)].ToString().TrimEnd() };
              if (qual.Enabled) Globals.Main.PlaceTouchesMajuro(_Divers.ToShortcut(q[StringTable.Lookup(36594)].ToString().TrimEnd()), qual);
              item.SubItems.AddRange(new[] { qual });
            }
          menu.SubItems.Add(item);
        }
      }
      {
        // Its enabled state is the inverse of a CurrentUser flag, unlike the per-type items above.
        var mainMenu = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(76956), StringTable.Lookup(76973), StringTable.Lookup(76992)), StringTable.Lookup(77009), (IsMenuElementEnabled)null, HandleMatchingClick) { Enabled = !System.Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(77028)]), BeginGroup = true };
        menu.SubItems.Add(mainMenu);
        {
          // Parent of a second section built from Tables[1], using the same 0, 1 or many split as
          // the first.
          var item = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(77045), StringTable.Lookup(77070), StringTable.Lookup(77089)), "", (IsMenuElementEnabled)null, null) { BeginGroup = true };
          menu.SubItems.Add(item);
          {
            var qui = type.Tables[1];
            for (var numeroType = 1; numeroType <= 4; numeroType++) {
              var selecteur = qui.Select(StringTable.Lookup(36544) + numeroType.ToString());
              // In this section no threshold applies; any count above one takes the default
              // branch.
              switch (selecteur.Length) {
                case 0:
                  item.SubItems.Add(new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(37113), numeroType, Globals.Langue), StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(36629), (IsMenuElementEnabled)null, null) { Enabled = false });
                  break;
                case 1:
                  var important0 = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(37113), numeroType, Globals.Langue), StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(36629), (IsMenuElementEnabled)null, null) { Enabled = System.Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(75377)]) };
                  if (important0.Enabled) {
                    // The booking child and the history child share the same Tag, type digit plus
                    // code, so the two handlers resolve the same row.
                    var book = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(77116), StringTable.Lookup(77123), StringTable.Lookup(77134)), "", (IsMenuElementEnabled)null, HandleBookingItemClick) { Tag = numeroType.ToString() + selecteur[0][StringTable.Lookup(36579)].ToString().TrimEnd() };
                    Globals.Main.PlaceTouchesMajuro(_Divers.ToShortcut(selecteur[0][StringTable.Lookup(36594)].ToString().TrimEnd()), book);
                    var histo = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(77149), StringTable.Lookup(77158), StringTable.Lookup(77169)), "", (IsMenuElementEnabled)null, HandleHistoryItemClick) { Tag = numeroType.ToString() + selecteur[0][StringTable.Lookup(36579)].ToString().TrimEnd() };
                    important0.SubItems.AddRange(new[] { book, histo });
                  }
                  item.SubItems.Add(important0);
                  break;
                default:
                  {
                    // Adds one child per row, and each child holds its own booking and history
                    // pair. These are only added when the user flag for this type is true.
                    var important1 = new MenuElement(xFunctions.xLibTypeDoc(StringTable.Lookup(37113), numeroType, Globals.Langue), StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(36629), (IsMenuElementEnabled)null, null) { Enabled = System.Convert.ToBoolean(Globals.CurrentUser[StringTable.Lookup(76947) + numeroType.ToString() + StringTable.Lookup(75377)]) };
                    if (important1.Enabled)
                      foreach (var q in selecteur) {
                        var libelle = q[StringTable.Lookup(29423)].ToString().TrimEnd();
                        var qual = new MenuElement(q[StringTable.Lookup(36579)].ToString().TrimEnd() + (libelle == "" ? "" : StringTable.Lookup(36613) + libelle), "", (IsMenuElementEnabled)null, null);
                        var book = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(77116), StringTable.Lookup(77123), StringTable.Lookup(77134)), "", (IsMenuElementEnabled)null, HandleBookingItemClick) { Tag = numeroType.ToString() + q[StringTable.Lookup(36579)].ToString().TrimEnd() };
                        Globals.Main.PlaceTouchesMajuro(_Divers.ToShortcut(q[StringTable.Lookup(36594)].ToString().TrimEnd()), book);
                        var histo = new MenuElement(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(77149), StringTable.Lookup(77158), StringTable.Lookup(77169)), "", (IsMenuElementEnabled)null, HandleHistoryItemClick) { Tag = numeroType.ToString() + q[StringTable.Lookup(36579)].ToString().TrimEnd() };
                        qual.SubItems.AddRange(new[] { book, histo });
                        important1.SubItems.AddRange(new[] { qual });
                      }
                    item.SubItems.Add(important1);
                  }
                  break;
              }
            }
            // Only return of a built menu; the for loop over Tables[1] must finish before it is
            // reached.
            return menu;
          }
        }
      }
    }
    /// <summary>
    /// Handles the collapsed sequence item; its Tag holds the type digit followed by the code list.
    /// </summary>
    private static void HandleSeqMenuClick(object sender, EventArgs e) {
      var important2 = sender as MenuElement;
      var reponse = Dialogs.AskSeqForMenu(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(36652), StringTable.Lookup(36685), StringTable.Lookup(36720)), Globals.Style, GlobalSettings.PrimaryText, important2.Tag.ToString().Substring(1));
      // An empty or null answer cancels. Otherwise the first Tag character is parsed as the type
      // and the trimmed answer is passed on.
      if (!string.IsNullOrEmpty(reponse)) GlobalSettings.MainForm.ShowBookingNew(int.Parse(important2.Tag.ToString().Substring(0, 1)), reponse.TrimEnd());
    }
    private static void HandleBookingItemClick(object sender, EventArgs e) {
      var item = sender as MenuElement;
      // Splits the Tag into type digit and code. For example, a Tag of "2ABC" opens type 2 with
      // code "ABC".
      GlobalSettings.MainForm.ShowBookingNew(int.Parse(item.Tag.ToString().Substring(0, 1)), item.Tag.ToString().Substring(1));
    }
    /// <summary>
    /// Builds a query from looked-up fragments and hands it to HistDicoC.
    /// </summary>
    private static void HandleHistoryItemClick(object sender, EventArgs e) {
      var item = sender as MenuElement;
      int numeroType = int.Parse(item.Tag.ToString().Substring(0, 1));
      var numP = item.Tag.ToString().Substring(1);
      var full = new StringBuilder();
      full.Append(StringTable.Lookup(77180));
      full.Append(StringTable.Lookup(77496));
      // Types 1 and 2 each add their own fragments at two points. Types 3 and 4 add neither, so
      // their text has only the shared parts.
      if (numeroType == 1) full.Append(StringTable.Lookup(77672));
      else if (numeroType == 2) full.Append(StringTable.Lookup(77699));
      full.Append(StringTable.Lookup(77726));
      if (numeroType == 1) full.Append(StringTable.Lookup(77771));
      else if (numeroType == 2) full.Append(StringTable.Lookup(78219));
      full.Append(StringTable.Lookup(78667));
      // The code from the Tag is placed between two fragments to finish the text.
      full.Append(StringTable.Lookup(78770) + numP + StringTable.Lookup(78817));
      full.Append(StringTable.Lookup(78824));
      GlobalSettings.MainForm.HistDicoC(full.ToString());
    }
    private static void HandleMatchingClick(object sender, EventArgs e) {
      // Opens the matching form with fixed default arguments; nothing from the clicked item is
      // used.
      BookingMatchingForm.ShowStatic(0, "", null, 0);
    }
  }
}
