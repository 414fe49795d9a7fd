/*
 * Builds the root accounting menu as a tree of MenuElement objects, shaped by global state that
 * BuildMenu reads and never changes. That state is the signed-in user's flags in
 * Globals.CurrentUser, the option codes in Globals.TorlevikOptions, the Params entry under key
 * 23053 and Globals.TorlevikVersion. Entries are added in one fixed order, and that order is the
 * order they appear in. A parent that the user may not use is still added, but disabled and with
 * no children. Leaf entries pass their Tag to OnBookingClicked or OnExternalFormArrayClick, and
 * the filter entry is stored in the filterMenuItem field and filled by RebuildExerciseMenu.
 */
using System;

namespace App.Menus
{
    internal static partial class MenuBuilder
    {
        /// <summary>
        /// Returns a new tree on each call. The only state it changes outside the tree is the
        /// filterMenuItem field.
        /// </summary>
        private static TorlevikUi._BaseClasses.MenuElement BuildMenu()
        {
            TorlevikUi._BaseClasses.MenuElement MnuRacine;
            // The caption of the root depends on whether Globals.TorlevikAppl differs from its
            // type's default value. Each branch passes Globals.Langue and three lookups to
            // Iif_langue to get the caption.
            if (TorlevikUi.Globals.TorlevikAppl != default(TorlevikUi.TorlevikAppl))
            {
                MnuRacine = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(20607), StringTable.Lookup(20628), StringTable.Lookup(1587)));
            }
            else
            {
                MnuRacine = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(20651), StringTable.Lookup(20680), StringTable.Lookup(20693)));
            }

            // Header becomes true once the top section has at least one entry. Later entries use
            // it to decide whether to draw a separator (BeginGroup) above themselves.
            bool Header = false;

            // The first entry appears only when user flag 20708 is true. When it appears, it is
            // greyed out if flag 20935 is true.
            if (Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20708)]))
            {
                TorlevikUi._BaseClasses.MenuElement mnu_choix_referentiel = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(20721), StringTable.Lookup(20764), StringTable.Lookup(20829)), StringTable.Lookup(20898), null, new EventHandler(OnBookingClicked));
                mnu_choix_referentiel.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20935)]);
                mnu_choix_referentiel.Tag = StringTable.Lookup(20952);
                // This entry is always the first one added, so it never needs BeginGroup itself.
                // It only marks the section as started.
                Header = true;
                MnuRacine.SubItems.Add(mnu_choix_referentiel);
            }

            // This entry is gated by an option code, not a user flag. Its Tag is the same lookup
            // (20989) that is checked in TorlevikOptions. If the entry above was added, this one
            // starts a new group.
            if (TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)))
            {
                TorlevikUi._BaseClasses.MenuElement mnu_choix_reference_devis = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(20996), StringTable.Lookup(21041), StringTable.Lookup(21086)), "", null, new EventHandler(OnBookingClicked));
                mnu_choix_reference_devis.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(21133)]);
                mnu_choix_reference_devis.Tag = StringTable.Lookup(20989);
                if (Header)
                {
                    mnu_choix_reference_devis.BeginGroup = true;
                }
                Header = true;
                MnuRacine.SubItems.Add(mnu_choix_reference_devis);
            }

            // mnu_Operations is added to the root in every case. It gets BeginGroup when either
            // entry above was added. For example, if neither was added, Header stays false and no
            // separator is drawn above it.
            TorlevikUi._BaseClasses.MenuElement mnu_Operations = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21148), StringTable.Lookup(21167), StringTable.Lookup(21186)), StringTable.Lookup(21203), null, null);
            mnu_Operations.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(21218)]);
            if (Header)
            {
                mnu_Operations.BeginGroup = true;
            }
            // Children are built only when the parent is enabled. A user with flag 21218 set sees
            // an empty, greyed-out mnu_Operations.
            if (mnu_Operations.Enabled)
            {
                TorlevikUi._BaseClasses.MenuElement mnu_Operation1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21233), StringTable.Lookup(21250), StringTable.Lookup(21269)), "", null, new EventHandler(OnBookingClicked));
                mnu_Operation1.Tag = StringTable.Lookup(21292);
                TorlevikUi._BaseClasses.MenuElement mnu_Operation2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21321), StringTable.Lookup(21346), StringTable.Lookup(21385)), "", null, new EventHandler(OnBookingClicked));
                mnu_Operation2.Tag = StringTable.Lookup(21416);
                TorlevikUi._BaseClasses.MenuElement mnu_Operation3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21449), StringTable.Lookup(21482), StringTable.Lookup(21515)), "", null, new EventHandler(OnBookingClicked));
                mnu_Operation3.Tag = StringTable.Lookup(21546);
                // AddRange keeps the array order, so Operation1 to Operation3 appear in that
                // sequence.
                mnu_Operations.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Operation1, mnu_Operation2, mnu_Operation3 });
            }
            MnuRacine.SubItems.Add(mnu_Operations);

            // When user flag 21581 is true, the whole mnu_Pays section becomes one disabled
            // placeholder, and xNumTva is never called.
            if (Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(21581)]))
            {
                TorlevikUi._BaseClasses.MenuElement mnu_PaysInactif = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21596), StringTable.Lookup(21609), StringTable.Lookup(21622)), StringTable.Lookup(21635), null, null);
                mnu_PaysInactif.Enabled = false;
                MnuRacine.SubItems.Add(mnu_PaysInactif);
            }
            else
            {
                // Each of the three mnu_Pays candidates starts as null. It is built only when
                // xNumTva returns a non-empty string for its key. The null checks further down
                // count how many candidates were built.
                TorlevikUi._BaseClasses.MenuElement mnu_Pays1 = null;
                // numTva is reused for all three candidates and is overwritten before each check.
                // Each Tag that includes it takes the value current at that moment.
                string numTva = TorlevikController.xFunctions.xNumTva(StringTable.Lookup(21650));
                if (numTva != "")
                {
                    // The candidate's caption is the same lookup (21650) that was passed to
                    // xNumTva. This caption is kept only when two or more candidates exist and
                    // they are grouped.
                    mnu_Pays1 = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(21650), StringTable.Lookup(21635), null, null);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays1_Item1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21655), StringTable.Lookup(21676), StringTable.Lookup(21701)), "", null, new EventHandler(OnBookingClicked));
                    // The Tag is built from a prefix, the value from xNumTva, and a suffix. For
                    // example, with numTva "X" it becomes Lookup(21732) + "X" + Lookup(21769). The
                    // same prefix and suffix are used for the first item of every candidate.
                    mnu_Pays1_Item1.Tag = StringTable.Lookup(21732) + numTva + StringTable.Lookup(21769);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays1_Item2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21790), StringTable.Lookup(21835), StringTable.Lookup(21884)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays1_Item2.Tag = StringTable.Lookup(21933) + numTva + StringTable.Lookup(21769);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays1_Item3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21972), StringTable.Lookup(22023), StringTable.Lookup(22096)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays1_Item3.Tag = StringTable.Lookup(22153);
                    // mnu_Pays1_Sous has no click handler and only groups three children. Those
                    // children reuse the captions of Item1 to Item3 but carry their own Tags
                    // (22263, 22370, 22477).
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays1_Sous = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(22176), StringTable.Lookup(22201), StringTable.Lookup(22230)), "", null, null);
                    mnu_Pays1_Sous.BeginGroup = true;
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays1_Sous1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21655), StringTable.Lookup(21676), StringTable.Lookup(21701)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays1_Sous1.Tag = StringTable.Lookup(22263);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays1_Sous2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21790), StringTable.Lookup(21835), StringTable.Lookup(21884)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays1_Sous2.Tag = StringTable.Lookup(22370);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays1_Sous3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21972), StringTable.Lookup(22023), StringTable.Lookup(22096)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays1_Sous3.Tag = StringTable.Lookup(22477);
                    mnu_Pays1_Sous.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Pays1_Sous1, mnu_Pays1_Sous2, mnu_Pays1_Sous3 });
                    // The order is Item1, Item2, Item3, then the mnu_Pays1_Sous group, which is
                    // set off by its own separator.
                    mnu_Pays1.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Pays1_Item1, mnu_Pays1_Item2, mnu_Pays1_Item3, mnu_Pays1_Sous });
                }

                TorlevikUi._BaseClasses.MenuElement mnu_Pays2 = null;
                numTva = TorlevikController.xFunctions.xNumTva(StringTable.Lookup(22582));
                if (numTva != "")
                {
                    mnu_Pays2 = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(22582), StringTable.Lookup(21635), null, null);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays2_Item1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21655), StringTable.Lookup(21676), StringTable.Lookup(21701)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays2_Item1.Tag = StringTable.Lookup(21732) + numTva + StringTable.Lookup(21769);
                    // Unlike mnu_Pays1, mnu_Pays2_Item2 has no handler. It opens two children,
                    // whose Tags share prefix 21933 and numTva but end in different suffixes
                    // (22725 and 22800).
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays2_Item2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21790), StringTable.Lookup(21835), StringTable.Lookup(22587)), "", null, null);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays2_Item2a = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(22662), StringTable.Lookup(22683), StringTable.Lookup(22704)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays2_Item2a.Tag = StringTable.Lookup(21933) + numTva + StringTable.Lookup(22725);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays2_Item2b = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(22766), StringTable.Lookup(22783), StringTable.Lookup(22766)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays2_Item2b.Tag = StringTable.Lookup(21933) + numTva + StringTable.Lookup(22800);
                    mnu_Pays2_Item2.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Pays2_Item2a, mnu_Pays2_Item2b });
                    // In mnu_Pays2 the Sous entry is a clickable leaf with its own Tag, not a
                    // group. It is added last even though mnu_Pays2_Item3 is built after it.
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays2_Sous = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(22176), StringTable.Lookup(22201), StringTable.Lookup(22230)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays2_Sous.BeginGroup = true;
                    mnu_Pays2_Sous.Tag = StringTable.Lookup(22841);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays2_Item3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(22906), StringTable.Lookup(22941), StringTable.Lookup(22988)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays2_Item3.Tag = StringTable.Lookup(23037);
                    mnu_Pays2.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Pays2_Item1, mnu_Pays2_Item2, mnu_Pays2_Item3, mnu_Pays2_Sous });
                }

                TorlevikUi._BaseClasses.MenuElement mnu_Pays3 = null;
                numTva = TorlevikController.xFunctions.xNumTva(StringTable.Lookup(23048));
                if (numTva != "")
                {
                    // mnu_Pays3 gets only the first item, with the same Tag pattern as the other
                    // two candidates.
                    mnu_Pays3 = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(23048), StringTable.Lookup(21635), null, null);
                    TorlevikUi._BaseClasses.MenuElement mnu_Pays3_Item1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21655), StringTable.Lookup(21676), StringTable.Lookup(21701)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Pays3_Item1.Tag = StringTable.Lookup(21732) + numTva + StringTable.Lookup(21769);
                    mnu_Pays3.SubItems.Add(mnu_Pays3_Item1);
                }

                // Four outcomes are possible. If no candidate exists, a disabled placeholder is
                // added. If exactly one exists, it is added straight to the root under the shared
                // caption (21596/21609/21622). If two or three exist, they are wrapped in
                // mnu_PaysTous.
                if (mnu_Pays1 == null && mnu_Pays2 == null && mnu_Pays3 == null)
                {
                    // This placeholder uses the one-argument constructor, so it has no image
                    // argument, unlike the disabled placeholder in the flag-21581 branch.
                    TorlevikUi._BaseClasses.MenuElement mnu_PaysAucun = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21596), StringTable.Lookup(21609), StringTable.Lookup(21622)));
                    mnu_PaysAucun.Enabled = false;
                    MnuRacine.SubItems.Add(mnu_PaysAucun);
                }
                else if (mnu_Pays1 != null && mnu_Pays2 == null && mnu_Pays3 == null)
                {
                    // A lone candidate replaces its own caption with the shared caption, because
                    // there are no sibling candidates for it to be told apart from.
                    mnu_Pays1.Text = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21596), StringTable.Lookup(21609), StringTable.Lookup(21622));
                    MnuRacine.SubItems.Add(mnu_Pays1);
                }
                else if (mnu_Pays2 != null && mnu_Pays1 == null && mnu_Pays3 == null)
                {
                    mnu_Pays2.Text = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21596), StringTable.Lookup(21609), StringTable.Lookup(21622));
                    MnuRacine.SubItems.Add(mnu_Pays2);
                }
                else if (mnu_Pays3 != null && mnu_Pays1 == null && mnu_Pays2 == null)
                {
                    mnu_Pays3.Text = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21596), StringTable.Lookup(21609), StringTable.Lookup(21622));
                    MnuRacine.SubItems.Add(mnu_Pays3);
                }
                else
                {
                    // With two or three candidates, each keeps its own caption inside
                    // mnu_PaysTous, and the Image of each is set to null. The order depends on
                    // Params[23053]. For 22582, mnu_Pays2 comes first. For 23048, mnu_Pays3 comes
                    // first. Otherwise the order is 1, 2, 3. The rest always follow in ascending
                    // order.
                    TorlevikUi._BaseClasses.MenuElement mnu_PaysTous = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(21596), StringTable.Lookup(21609), StringTable.Lookup(21622)), StringTable.Lookup(21635), null, null);
                    // Params is read with its indexer and the key 23053 is not checked first. Many
                    // branches below use this same key.
                    if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582))
                    {
                        if (mnu_Pays2 != null)
                        {
                            mnu_Pays2.Image = null;
                            mnu_PaysTous.SubItems.Add(mnu_Pays2);
                        }
                        if (mnu_Pays1 != null)
                        {
                            mnu_Pays1.Image = null;
                            mnu_PaysTous.SubItems.Add(mnu_Pays1);
                        }
                        if (mnu_Pays3 != null)
                        {
                            mnu_Pays3.Image = null;
                            mnu_PaysTous.SubItems.Add(mnu_Pays3);
                        }
                    }
                    else if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(23048))
                    {
                        if (mnu_Pays3 != null)
                        {
                            mnu_Pays3.Image = null;
                            mnu_PaysTous.SubItems.Add(mnu_Pays3);
                        }
                        if (mnu_Pays1 != null)
                        {
                            mnu_Pays1.Image = null;
                            mnu_PaysTous.SubItems.Add(mnu_Pays1);
                        }
                        if (mnu_Pays2 != null)
                        {
                            mnu_Pays2.Image = null;
                            mnu_PaysTous.SubItems.Add(mnu_Pays2);
                        }
                    }
                    else
                    {
                        if (mnu_Pays1 != null)
                        {
                            mnu_Pays1.Image = null;
                            mnu_PaysTous.SubItems.Add(mnu_Pays1);
                        }
                        if (mnu_Pays2 != null)
                        {
                            mnu_Pays2.Image = null;
                            mnu_PaysTous.SubItems.Add(mnu_Pays2);
                        }
                        if (mnu_Pays3 != null)
                        {
                            mnu_Pays3.Image = null;
                            mnu_PaysTous.SubItems.Add(mnu_Pays3);
                        }
                    }
                    MnuRacine.SubItems.Add(mnu_PaysTous);
                }
            }

            // mnu_Donnees is added to the root in every case. Like mnu_Operations, it is filled
            // only when user flag 23198 is false.
            TorlevikUi._BaseClasses.MenuElement mnu_Donnees = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23070), StringTable.Lookup(23107), StringTable.Lookup(23140)), StringTable.Lookup(23175), null, null);
            mnu_Donnees.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23198)]);
            if (mnu_Donnees.Enabled)
            {
                TorlevikUi._BaseClasses.MenuElement mnu_Donnees1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23213), StringTable.Lookup(23232), StringTable.Lookup(23255)), "", null, new EventHandler(OnBookingClicked));
                mnu_Donnees1.Tag = StringTable.Lookup(23270);
                TorlevikUi._BaseClasses.MenuElement mnu_Donnees2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23289), StringTable.Lookup(23328), StringTable.Lookup(23373)), "", null, new EventHandler(OnBookingClicked));
                mnu_Donnees2.Tag = StringTable.Lookup(23420);
                mnu_Donnees.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Donnees1, mnu_Donnees2 });
                // The same option code 23441 also gates mnu_Banque further down, so both are shown
                // or hidden together.
                if (TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)))
                {
                    TorlevikUi._BaseClasses.MenuElement mnu_DonneesOption = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23450), StringTable.Lookup(23477), StringTable.Lookup(23508)), "", null, null);
                    // The Enabled value comes from Params[23053]. For 22582 it is true only when
                    // TorlevikVersion is at least 830. For any value other than 22582 or 21650 it
                    // is false. For 21650, Enabled is left as the constructor set it.
                    if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582))
                    {
                        mnu_DonneesOption.Enabled = TorlevikUi.Globals.TorlevikVersion >= 830;
                    }
                    else if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] != StringTable.Lookup(21650))
                    {
                        mnu_DonneesOption.Enabled = false;
                    }
                    // Children are added only when the option entry ended up enabled. Otherwise it
                    // is listed greyed out and empty.
                    if (mnu_DonneesOption.Enabled)
                    {
                        TorlevikUi._BaseClasses.MenuElement mnu_DonneesOption1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23537), StringTable.Lookup(23554), StringTable.Lookup(23573)), "", null, new EventHandler(OnBookingClicked));
                        mnu_DonneesOption1.Tag = StringTable.Lookup(23588);
                        TorlevikUi._BaseClasses.MenuElement mnu_DonneesOption2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23595), StringTable.Lookup(23610), StringTable.Lookup(23625)), "", null, new EventHandler(OnBookingClicked));
                        mnu_DonneesOption2.Tag = StringTable.Lookup(23642);
                        // The second child starts a new group, which separates it from the first.
                        // The third child follows in the same group.
                        mnu_DonneesOption2.BeginGroup = true;
                        TorlevikUi._BaseClasses.MenuElement mnu_DonneesOption3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23661), StringTable.Lookup(23678), StringTable.Lookup(23697)), "", null, new EventHandler(OnBookingClicked));
                        mnu_DonneesOption3.Tag = StringTable.Lookup(23718);
                        mnu_DonneesOption.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_DonneesOption1, mnu_DonneesOption2, mnu_DonneesOption3 });
                    }
                    mnu_Donnees.SubItems.Add(mnu_DonneesOption);
                }
            }
            MnuRacine.SubItems.Add(mnu_Donnees);

            // mnu_Banque exists only when option 23441 is present. It uses user flag 23845, which
            // mnu_FormulairesExternes also uses.
            if (TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)))
            {
                TorlevikUi._BaseClasses.MenuElement mnu_Banque = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23737), StringTable.Lookup(23756), StringTable.Lookup(23787)), StringTable.Lookup(23820), null, null);
                mnu_Banque.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23845)]);
                if (mnu_Banque.Enabled)
                {
                    TorlevikUi._BaseClasses.MenuElement mnu_Banque1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23860), StringTable.Lookup(23877), StringTable.Lookup(23898)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Banque1.Tag = StringTable.Lookup(23917);
                    // mnu_Banque1 is enabled only when Params[23053] is 21650 or 22582.
                    // mnu_Banque3 below uses the same test.
                    mnu_Banque1.Enabled = TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650) || TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582);

                    // paramBanque stays empty unless Params contains key 23934. Checking
                    // ContainsKey first means a missing entry simply counts as empty.
                    string paramBanque = "";
                    if (TorlevikUi.Globals.Params.ContainsKey(StringTable.Lookup(23934)))
                    {
                        paramBanque = TorlevikUi.Globals.Params[StringTable.Lookup(23934)];
                    }

                    TorlevikUi._BaseClasses.MenuElement mnu_Banque2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23955), StringTable.Lookup(24010), StringTable.Lookup(24063)), "", null, new EventHandler(OnBookingClicked));
                    // mnu_Banque2 needs user flag 24118. It also needs one of these: Params[23053]
                    // equal to 21650, Params[23053] equal to 22582, or a non-empty paramBanque.
                    // The last condition means a configured 23934 entry enables it for other
                    // Params[23053] values too. For example, with flag 24118 true, Params[23053]
                    // equal to 23048 and paramBanque non-empty, the entry is enabled.
                    mnu_Banque2.Enabled = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(24118)])
                        && (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650)
                            || TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582)
                            || paramBanque != "");
                    mnu_Banque2.Tag = StringTable.Lookup(24137);

                    TorlevikUi._BaseClasses.MenuElement mnu_Banque3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(24146), StringTable.Lookup(24165), StringTable.Lookup(24198)), "", null, null);
                    // mnu_Banque3_1 and mnu_Banque3_2 reuse the captions of mnu_DonneesOption2 and
                    // mnu_DonneesOption3 but have their own Tags (24217 and 24238).
                    TorlevikUi._BaseClasses.MenuElement mnu_Banque3_1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23595), StringTable.Lookup(23610), StringTable.Lookup(23625)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Banque3_1.Tag = StringTable.Lookup(24217);
                    TorlevikUi._BaseClasses.MenuElement mnu_Banque3_2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(23661), StringTable.Lookup(23678), StringTable.Lookup(23697)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Banque3_2.Tag = StringTable.Lookup(24238);
                    mnu_Banque3.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Banque3_1, mnu_Banque3_2 });
                    mnu_Banque3.Enabled = TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650) || TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582);
                    mnu_Banque3.BeginGroup = true;
                    mnu_Banque.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Banque1, mnu_Banque2, mnu_Banque3 });

                    // The mnu_Isabel submenu is added only when Params[23053] is 21650. Its second
                    // constructor argument is an image loaded with ImageFromResource instead of a
                    // string.
                    if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650))
                    {
                        TorlevikUi._BaseClasses.MenuElement mnu_Isabel = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(24259), TorlevikUi._Divers.ImageFromResource(StringTable.Lookup(24278)), null, null);
                        mnu_Isabel.BeginGroup = true;
                        // Enabled comes from IsaGo.IsIsabelInstalled. When it is false, the entry
                        // is listed greyed out and its six children are never built.
                        mnu_Isabel.Enabled = TorlevikUi.Forms.Accounting.AccountingIsaGo.IsaGo.IsIsabelInstalled;
                        mnu_Banque.SubItems.Add(mnu_Isabel);
                        if (mnu_Isabel.Enabled)
                        {
                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(24299), StringTable.Lookup(24324), StringTable.Lookup(24351)), "", null, new EventHandler(OnBookingClicked));
                            mnu_Isabel1.Tag = StringTable.Lookup(24380);
                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(24419), StringTable.Lookup(24446), StringTable.Lookup(24481)), "", null, new EventHandler(OnBookingClicked));
                            mnu_Isabel2.Tag = StringTable.Lookup(24510);
                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(24545), StringTable.Lookup(24566), StringTable.Lookup(24605)), "", null, new EventHandler(OnBookingClicked));
                            mnu_Isabel3.Tag = StringTable.Lookup(24638);
                            mnu_Isabel3.BeginGroup = true;
                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel4 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(24663), StringTable.Lookup(24690), StringTable.Lookup(24729)), "", null, new EventHandler(OnBookingClicked));
                            mnu_Isabel4.Tag = StringTable.Lookup(24764);
                            // Iif_langue gets the same lookup (24793) in its first two positions,
                            // so those two choices show the same caption. This entry also passes a
                            // non-empty string as the second argument and starts its own group.
                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel5 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(24793), StringTable.Lookup(24793), StringTable.Lookup(24820)), StringTable.Lookup(24849), null, new EventHandler(OnBookingClicked));
                            mnu_Isabel5.Tag = StringTable.Lookup(24884);
                            mnu_Isabel5.BeginGroup = true;
                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel6 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(24909), StringTable.Lookup(24940), StringTable.Lookup(24973)), "", null, null);
                            mnu_Isabel6.BeginGroup = true;
                            // Separators fall before mnu_Isabel3, mnu_Isabel5 and mnu_Isabel6,
                            // which splits the six entries into four groups. mnu_Isabel6 has no
                            // handler and holds four children that are added below.
                            mnu_Isabel.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Isabel1, mnu_Isabel2, mnu_Isabel3, mnu_Isabel4, mnu_Isabel5, mnu_Isabel6 });

                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel6_1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(25012), StringTable.Lookup(25051), StringTable.Lookup(25100)), "", null, new EventHandler(OnBookingClicked));
                            mnu_Isabel6_1.Tag = StringTable.Lookup(25149);
                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel6_2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(25180), StringTable.Lookup(25215), StringTable.Lookup(25268)), "", null, new EventHandler(OnBookingClicked));
                            mnu_Isabel6_2.Tag = StringTable.Lookup(25317);
                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel6_3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(25346), StringTable.Lookup(25363), StringTable.Lookup(25390)), "", null, new EventHandler(OnBookingClicked));
                            mnu_Isabel6_3.Tag = StringTable.Lookup(25421);
                            TorlevikUi._BaseClasses.MenuElement mnu_Isabel6_4 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(25440), StringTable.Lookup(25461), StringTable.Lookup(25500)), "", null, new EventHandler(OnBookingClicked));
                            mnu_Isabel6_4.Tag = StringTable.Lookup(25533);
                            mnu_Isabel6.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Isabel6_1, mnu_Isabel6_2, mnu_Isabel6_3, mnu_Isabel6_4 });
                        }
                    }
                }
                MnuRacine.SubItems.Add(mnu_Banque);
            }

            // mnu_Option is gated by option 25554 and user flag 25626. Children are built only
            // when it is enabled.
            if (TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(25554)))
            {
                TorlevikUi._BaseClasses.MenuElement mnu_Option = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(25567), StringTable.Lookup(25582), StringTable.Lookup(25567)), StringTable.Lookup(25605), null, null);
                mnu_Option.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(25626)]);
                if (mnu_Option.Enabled)
                {
                    TorlevikUi._BaseClasses.MenuElement mnu_Option1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(25641), StringTable.Lookup(25652), StringTable.Lookup(25665)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Option1.Tag = StringTable.Lookup(25682);
                    TorlevikUi._BaseClasses.MenuElement mnu_Option2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(25705), StringTable.Lookup(25705), StringTable.Lookup(25722)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Option2.Tag = StringTable.Lookup(25741);
                    mnu_Option.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Option1, mnu_Option2 });
                }
                MnuRacine.SubItems.Add(mnu_Option);
            }

            // mnu_FormulairesExternes is added only when Params[23053] is 21650. It is disabled by
            // user flag 23845, the same flag that controls mnu_Banque.
            if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650))
            {
                TorlevikUi._BaseClasses.MenuElement mnu_FormulairesExternes = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(25766), StringTable.Lookup(25801), StringTable.Lookup(25834)), StringTable.Lookup(25867), null, null);
                mnu_FormulairesExternes.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23845)]);
                if (mnu_FormulairesExternes.Enabled)
                {
                    TorlevikUi._BaseClasses.MenuElement mnu_FormulaireExterne = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(25888), StringTable.Lookup(25951), StringTable.Lookup(26024)), "", null, new EventHandler(OnExternalFormArrayClick));
                    // In this method, items wired to OnExternalFormArrayClick carry an object
                    // array as their Tag, while every OnBookingClicked item carries a single
                    // string. Here the array holds two lookups.
                    mnu_FormulaireExterne.Tag = new object[] { StringTable.Lookup(26085), StringTable.Lookup(26192) };
                    mnu_FormulairesExternes.SubItems.Add(mnu_FormulaireExterne);
                }
                MnuRacine.SubItems.Add(mnu_FormulairesExternes);
            }

            // mnu_Declarations stays null when Params[23053] is none of 23048, 21650 or 22582. In
            // that case the null check further down adds nothing.
            TorlevikUi._BaseClasses.MenuElement mnu_Declarations = null;
            if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(23048))
            {
                // For 23048, mnu_Declarations is a clickable leaf with Tag 26368 and no submenu.
                // In the other branch, that same Tag goes to its first child.
                mnu_Declarations = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(26243), StringTable.Lookup(26274), StringTable.Lookup(26303)), StringTable.Lookup(26334), null, new EventHandler(OnBookingClicked));
                mnu_Declarations.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(26353)]);
                mnu_Declarations.Tag = StringTable.Lookup(26368);
            }
            else if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650) || TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582))
            {
                // For 21650 or 22582, it is a parent with no handler. It is filled only when user
                // flag 26353 is false, and that flag also controls the mnu_FormatPays entries.
                mnu_Declarations = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(26243), StringTable.Lookup(26274), StringTable.Lookup(26303)), StringTable.Lookup(26334), null, null);
                mnu_Declarations.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(26353)]);
                if (mnu_Declarations.Enabled)
                {
                    TorlevikUi._BaseClasses.MenuElement mnu_Declaration1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(26395), StringTable.Lookup(26412), StringTable.Lookup(26427)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Declaration1.Tag = StringTable.Lookup(26368);

                    string texteDeclaration;
                    // The second child's caption is chosen once, based on whether Params[23053] is
                    // 21650. In this branch the only other possible value is 22582.
                    if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650))
                    {
                        texteDeclaration = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(26444), StringTable.Lookup(26487), StringTable.Lookup(26520));
                    }
                    else
                    {
                        texteDeclaration = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(26539), StringTable.Lookup(26578), StringTable.Lookup(26625));
                    }
                    TorlevikUi._BaseClasses.MenuElement mnu_Declaration2 = new TorlevikUi._BaseClasses.MenuElement(texteDeclaration, "", null, new EventHandler(OnBookingClicked));
                    mnu_Declaration2.Tag = StringTable.Lookup(26648);
                    TorlevikUi._BaseClasses.MenuElement mnu_Declaration3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(26671), StringTable.Lookup(26706), StringTable.Lookup(26741)), "", null, new EventHandler(OnBookingClicked));
                    mnu_Declaration3.Tag = StringTable.Lookup(26780);
                    mnu_Declarations.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Declaration1, mnu_Declaration2, mnu_Declaration3 });

                    // groupeAjoute records whether the block for version 850 and above added its
                    // separator. The next block uses it so that only one separator appears before
                    // the trailing entries.
                    bool groupeAjoute = false;
                    if (TorlevikUi.Globals.TorlevikVersion >= 850)
                    {
                        TorlevikUi._BaseClasses.MenuElement mnu_Declaration4 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(26805), StringTable.Lookup(26854), StringTable.Lookup(26901)), "", null, new EventHandler(OnBookingClicked));
                        mnu_Declaration4.Tag = StringTable.Lookup(26948);
                        mnu_Declaration4.BeginGroup = true;
                        TorlevikUi._BaseClasses.MenuElement mnu_Declaration5 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(26979), StringTable.Lookup(27016), StringTable.Lookup(27057)), "", null, new EventHandler(OnBookingClicked));
                        mnu_Declaration5.Tag = StringTable.Lookup(27100);
                        mnu_Declarations.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Declaration4, mnu_Declaration5 });
                        groupeAjoute = true;
                    }

                    // Within this branch, this block runs only when Params[23053] is 21650.
                    // mnu_Declaration6 starts a group only if none was started above. For example,
                    // with version 840 groupeAjoute is false, so mnu_Declaration6 draws the
                    // separator. With version 860, mnu_Declaration4 has already drawn it.
                    if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] != StringTable.Lookup(22582))
                    {
                        TorlevikUi._BaseClasses.MenuElement mnu_Declaration6 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(27127), StringTable.Lookup(27164), StringTable.Lookup(27213)), "", null, new EventHandler(OnBookingClicked));
                        mnu_Declaration6.Tag = StringTable.Lookup(27250);
                        mnu_Declaration6.BeginGroup = !groupeAjoute;
                        mnu_Declarations.SubItems.Add(mnu_Declaration6);

                        // mnu_Declaration7 always starts its own group and has no handler. Its
                        // four children use single lookups as captions, with no Iif_langue call.
                        TorlevikUi._BaseClasses.MenuElement mnu_Declaration7 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(27273), StringTable.Lookup(27286), StringTable.Lookup(27307)), "", null, null);
                        mnu_Declaration7.BeginGroup = true;
                        TorlevikUi._BaseClasses.MenuElement mnu_Declaration7_1 = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(27324), "", null, new EventHandler(OnBookingClicked));
                        mnu_Declaration7_1.Tag = StringTable.Lookup(27343);
                        TorlevikUi._BaseClasses.MenuElement mnu_Declaration7_2 = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(27380), "", null, new EventHandler(OnBookingClicked));
                        mnu_Declaration7_2.Tag = StringTable.Lookup(27399);
                        TorlevikUi._BaseClasses.MenuElement mnu_Declaration7_3 = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(27444), "", null, new EventHandler(OnBookingClicked));
                        mnu_Declaration7_3.Tag = StringTable.Lookup(27455);
                        TorlevikUi._BaseClasses.MenuElement mnu_Declaration7_4 = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(27492), "", null, new EventHandler(OnBookingClicked));
                        mnu_Declaration7_4.Tag = StringTable.Lookup(27505);
                        mnu_Declaration7.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Declaration7_1, mnu_Declaration7_2, mnu_Declaration7_3, mnu_Declaration7_4 });
                        mnu_Declarations.SubItems.Add(mnu_Declaration7);
                    }
                }
            }
            if (mnu_Declarations != null)
            {
                MnuRacine.SubItems.Add(mnu_Declarations);
            }

            // At most one mnu_FormatPays entry is added, and only when TorlevikVersion is at least
            // 830. Both use the format string 27544/27581/27636. The argument filled in is 27687
            // for 23048 and 27721 for 22582.
            if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(23048) && TorlevikUi.Globals.TorlevikVersion >= 830)
            {
                TorlevikUi._BaseClasses.MenuElement mnu_FormatPays3 = new TorlevikUi._BaseClasses.MenuElement(string.Format(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(27544), StringTable.Lookup(27581), StringTable.Lookup(27636)), StringTable.Lookup(27687)), "", null, new EventHandler(OnBookingClicked));
                mnu_FormatPays3.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(26353)]);
                mnu_FormatPays3.Tag = StringTable.Lookup(27694);
                MnuRacine.SubItems.Add(mnu_FormatPays3);
            }
            else if (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582) && TorlevikUi.Globals.TorlevikVersion >= 830)
            {
                TorlevikUi._BaseClasses.MenuElement mnu_FormatPays2 = new TorlevikUi._BaseClasses.MenuElement(string.Format(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(27544), StringTable.Lookup(27581), StringTable.Lookup(27636)), StringTable.Lookup(27721)), "", null, new EventHandler(OnBookingClicked));
                mnu_FormatPays2.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(26353)]);
                mnu_FormatPays2.Tag = StringTable.Lookup(27730);
                MnuRacine.SubItems.Add(mnu_FormatPays2);
            }

            // filterMenuItem is a field, not a local, so it remains reachable after BuildMenu
            // returns. It is assigned and configured before RebuildExerciseMenu runs, and it is
            // added to the root only after that call.
            filterMenuItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(27759), StringTable.Lookup(27790), StringTable.Lookup(27809)), StringTable.Lookup(27850), null, null);
            filterMenuItem.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27875)]);
            filterMenuItem.BeginGroup = true;
            RebuildExerciseMenu();
            MnuRacine.SubItems.Add(filterMenuItem);

            // The trailing section requires user flag 20708 to be false and flags 27890 and 27903
            // to be true. For example, a user who saw the first entry of the menu (flag 20708
            // true) never gets the CRM, mnu_Istat or report entries.
            if (!Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20708)])
                && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27890)])
                && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]))
            {
                // Both CRM entries need option 27918 and also need IsCrmForUser to return true.
                // Each passes a two-element object array to OnExternalFormArrayClick.
                if (TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(27918)) && TorlevikUi._Divers.IsCrmForUser())
                {
                    TorlevikUi._BaseClasses.MenuElement mnu_Crm1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(27925), StringTable.Lookup(10697), StringTable.Lookup(10676)), TorlevikUi._Divers.ImageFromResource(StringTable.Lookup(27942)), null, new EventHandler(OnExternalFormArrayClick));
                    mnu_Crm1.Tag = new object[] { StringTable.Lookup(27963), StringTable.Lookup(28042) };
                    mnu_Crm1.BeginGroup = true;
                    TorlevikUi._BaseClasses.MenuElement mnu_Crm2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(28073), StringTable.Lookup(28084), StringTable.Lookup(28095)), TorlevikUi._Divers.ImageFromResource(StringTable.Lookup(28108)), null, new EventHandler(OnExternalFormArrayClick));
                    mnu_Crm2.Tag = new object[] { StringTable.Lookup(28121), StringTable.Lookup(28194) };
                    MnuRacine.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Crm1, mnu_Crm2 });
                }

                if (TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(28219)))
                {
                    TorlevikUi._BaseClasses.MenuElement mnu_Istat = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(28230), StringTable.Lookup(28249), null, null);
                    // mnu_Operations, mnu_Donnees and filterMenuItem have already been added at
                    // this point, so the count is above zero and a separator is drawn.
                    mnu_Istat.BeginGroup = MnuRacine.SubItems.Count > 0;
                    // The two mnu_Istat children have no Tag. Each calls a separate handler,
                    // OpenIstatDataFormFirstMode or OpenIstatDataFormSecondMode.
                    TorlevikUi._BaseClasses.MenuElement mnu_Istat1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(28268), StringTable.Lookup(28289), StringTable.Lookup(28314)), "", null, new EventHandler(OpenIstatDataFormFirstMode));
                    TorlevikUi._BaseClasses.MenuElement mnu_Istat2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(28337), StringTable.Lookup(28354), StringTable.Lookup(28375)), "", null, new EventHandler(OpenIstatDataFormSecondMode));
                    mnu_Istat.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Istat1, mnu_Istat2 });
                    MnuRacine.SubItems.Add(mnu_Istat);
                }

                TorlevikUi._BaseClasses.MenuElement mnu_Rapports = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(28392), StringTable.Lookup(28411), StringTable.Lookup(28438)), TorlevikUi._Divers.ImageFromResource(StringTable.Lookup(28463)), null, null);
                mnu_Rapports.BeginGroup = MnuRacine.SubItems.Count > 0;
                TorlevikUi._BaseClasses.MenuElement mnu_Rapport1 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(28488), StringTable.Lookup(28497), StringTable.Lookup(28508)), "", null, new EventHandler(OnExternalFormArrayClick));
                // Report Tags are three-element arrays with the same first element (28527). Each
                // report has its own disabling user flag, so the items can be greyed out one by
                // one.
                mnu_Rapport1.Tag = new object[] { StringTable.Lookup(28527), StringTable.Lookup(28604), StringTable.Lookup(28649) };
                mnu_Rapport1.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(28664)]);
                TorlevikUi._BaseClasses.MenuElement mnu_Rapport2 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(28685), StringTable.Lookup(28685), StringTable.Lookup(28694)), "", null, new EventHandler(OnExternalFormArrayClick));
                mnu_Rapport2.Tag = new object[] { StringTable.Lookup(28527), StringTable.Lookup(28709), StringTable.Lookup(28754) };
                mnu_Rapport2.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(28769)]);
                TorlevikUi._BaseClasses.MenuElement mnu_Rapport3 = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(28790), StringTable.Lookup(28803), StringTable.Lookup(28818)), "", null, new EventHandler(OnExternalFormArrayClick));
                mnu_Rapport3.Tag = new object[] { StringTable.Lookup(28527), StringTable.Lookup(28831), StringTable.Lookup(28872) };
                mnu_Rapport3.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(28883)]);
                mnu_Rapports.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Rapport1, mnu_Rapport2, mnu_Rapport3 });
                // mnu_Rapport4 is added only when TorlevikVersion is at least 830. Its caption
                // lookup (28904) is reused as the third element of its Tag.
                if (TorlevikUi.Globals.TorlevikVersion >= 830)
                {
                    TorlevikUi._BaseClasses.MenuElement mnu_Rapport4 = new TorlevikUi._BaseClasses.MenuElement(StringTable.Lookup(28904), "", null, new EventHandler(OnExternalFormArrayClick));
                    mnu_Rapport4.Tag = new object[] { StringTable.Lookup(28527), StringTable.Lookup(28925), StringTable.Lookup(28904) };
                    mnu_Rapport4.Enabled = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(28976)]);
                    mnu_Rapports.SubItems.Add(mnu_Rapport4);
                }

                // mnu_RapportGlobal has no Tag, calls RunReportingDocumGlobal directly, and always
                // starts a new group after mnu_Rapports.
                TorlevikUi._BaseClasses.MenuElement mnu_RapportGlobal = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(28997), StringTable.Lookup(29040), StringTable.Lookup(28997)), "", null, new EventHandler(RunReportingDocumGlobal));
                mnu_RapportGlobal.BeginGroup = true;
                MnuRacine.SubItems.AddRange(new TorlevikUi._BaseClasses.MenuElement[] { mnu_Rapports, mnu_RapportGlobal });
            }

            // The caller gets the whole tree. Nothing in this method attaches it anywhere.
            return MnuRacine;
        }
    }
}
