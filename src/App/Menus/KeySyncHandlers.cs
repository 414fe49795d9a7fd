/*
 * Three menu handlers keep a USB key device (UniKeyDeviceApi) in step with the current room's
 * license record from LicenseReader.ReadLicense. OnUpdateKeyClick sends the record's fields to a
 * web service, checks the encrypted reply and writes it to the device. The other two handlers read
 * a 250-character area split into five 50-character slots. OnRegisterSlotClick puts
 * GlobalSettings.Region into the first blank slot, and OnReleaseSlotClick blanks the slot that
 * holds it. Each handler asks for confirmation, then calls FindDevice, VendorLogon, a read or
 * write, and Logoff in that order, passing the same handle by reference to each call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using System.Text;

namespace App.Menus
{
	internal static class KeySyncHandlers
	{
		/// <summary>
		/// Every failure step closes the wait window before showing its message, because the window
		/// opened before the web service call stays up until then.
		/// </summary>
		internal static void OnUpdateKeyClick(object sender, EventArgs e)
		{
			bool b
			  = TorlevikApi.Api.Answer
			  (
				  Localizer.Translate(GlobalSettings.PrimaryText,
					"Unikey Rooms", // SAFEHASHLANGENG1
					"Les informations de la salle courante vont être mises à jour vers la base serveur."// SAFEHASHLANGENG2
					+ "\r\n\r\n"
					+ "Etes-vous sûr de vouloir continuer ?", // SAFEHASHLANGENG3
					"Unikey Salles" // SAFEHASHLANGENG4
				  ),
				  "Annuler" // SAFEHASHLANGENG5
			  );

			// A false answer from the confirmation dialog ends the handler before anything is read
			// or sent.
			if (!b)
			{
				return;
			}
			ArticleInfo info
			  = LicenseReader.ReadLicense(GlobalSettings.Region);
			// A non-empty Link means ReadLicense reported a problem; its text is shown as the
			// error and nothing is sent.
			if (info.Link != "")
			{
				TorlevikUi.Dialogs.Stop(info.Link);
				return;
			}

			string text = "";
			// The query carries Category, Author and Title as quoted values, each followed by "&",
			// so text2 ends with "&" before the service parameters are appended.
			text = text + "?version=aaaa&roomid=\"" + info.Category + "\"&";
			text  = text + "room_name=\""  + info.Author  + "\"&";
			text = text + "encryptkey=\"" + info.Title + "\"&";
			string text2 = text;
			string text3 = "erviceId=<SERVICE_ID>&urlLength=234&sha1Hash=";

			// The sha1Hash parameter is computed over the same roomid, room_name and encryptkey
			// fields, so the server can check them against the values in the query.
			string data
			  = text2
			  + text3
			  + TorlevikApi.Api.Xsha1
				(				  
				  "roomid=\""
				  + info.Category
				  + "\"&room_name=\""
				  + info.Author
				  + "\"&encryptkey=\""
				  + info.Title
				)
			  + "&";

			// CryptorEngine keeps its key in a shared static property, so the key is set just for
			// this Encrypt call and reset to "" right after, before any other code uses the
			// engine.
			TorlevikCryptorEngine.CryptorEngine.SecurityKey = "<SECURITY_KEY>";
			data = TorlevikCryptorEngine.CryptorEngine.Encrypt(data, false);
			TorlevikCryptorEngine.CryptorEngine.SecurityKey = "";

			TorlevikUi.Wait.WaitStatic.WaitWindow("Connexion au serveur en cours..."); // SAFEHASHLANGENG
			string text4 = "";
			try
			{
				Torlevik.eu.torlevik.webservice.ServiceTorlevik serviceTorlevik = new Torlevik.eu.torlevik.webservice.ServiceTorlevik();
				text4 = serviceTorlevik.UpdateUnikey(data);
			}
			catch (Exception ex)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop(ex.Message);
				return;
			}

			// The reply is tested by decoding it from Base64; an empty decode is treated as "no
			// device for this room" and shows the raw reply code.
			string decoded = TorlevikApi.Api.DecodeFrom64(text4);
			if (decoded == "")
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Le boitier Unikey est introuvable pour cette salle." + "\r\n" + "\r\n" + "Code retour = " + text4); // SAFEHASHLANGENG
				return;
			}

			// The reply is decrypted with a key derived from the room's Title through
			// NormalizeKey, again cleared afterwards so the static key does not leak to other
			// callers.
			TorlevikCryptorEngine.CryptorEngine.SecurityKey = LicenseReader.NormalizeKey(info.Title);
			string text5 = TorlevikCryptorEngine.CryptorEngine.Decrypt(text4, false);
			TorlevikCryptorEngine.CryptorEngine.SecurityKey = "";

			string text6 = TorlevikApi.Api.StrExtract(text5, "<Company>", "</Company>");
			string text7 = TorlevikApi.Api.StrExtract(text5, "<Key>", "</Key>");
			// Both the Company and the Key tags must hold non-blank text; otherwise the handler
			// stops before the device is touched.
			if (text6.Trim() == "" || text7.Trim() == "")
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("L'accès à la Fost Unikey" + "\r\n" + "est impossible, veuillez contacter le service informatique."); // SAFEHASHLANGENG
				return;
			}

			DateTime now;
			try
			{
				// The Date tag must match dd/MM/yyyy exactly, for example "05/03/2024"; a missing
				// tag or any other format ends in the catch below.
				now = DateTime.ParseExact(TorlevikApi.Api.StrExtract(text5, "<Date>", "</Date>"), "dd/MM/yyyy", DateTimeFormatInfo.InvariantInfo);
			}
			catch
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Serveur Unikey : Impossible de mettre à jour la date."); // SAFEHASHLANGENG
				return;
			}

			// FindDevice fills these by reference; num then serves as the handle for every later
			// device call.
			long num  = 1L;
			long num2 = 0L;
			uint count = 1u;

			//Add <USB_SWHRD_Find> api Use this api to find device
			uint num3
			  = UniKeyDeviceApi.FindDevice(ref num, ref num2, ref count);
			if (num3 != 0u)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Unikey, boitier introuvable." + "\r\n" + "\r\n" + "Code retour = " + num3); // SAFEHASHLANGENG
				return;
			}

			// The same four values are passed to VendorLogon in all three handlers.
			ushort num4 = 59608;
			ushort num5 = 16770;
			ushort num6 = 772;
			ushort num7 = 8420;
			num3 = UniKeyDeviceApi.VendorLogon(ref num, ref num4, ref num5, ref num6, ref num7);
			if (num3 != 0u)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Unikey, erreur initialisation." + "\r\n" + "\r\n" + "Code retour = " + num3); // SAFEHASHLANGENG
				return;
			}

			// The length written as the update tag is the character count of the still-encrypted
			// reply text4, which is also the length written below.
			uint   num8         = System.Convert.ToUInt16(text4.Length);
			num3 = UniKeyDeviceApi.WriteUpdateTag(ref num, ref num8);
			if (num3 != 0u)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Unikey, erreur de mise à jour." + "\r\n" + "\r\n" + "Code retour = " + num3); // SAFEHASHLANGENG
				return;
			}

			// The device receives the encrypted reply text4 as it came from the server, not the
			// decrypted text5, encoded with Encoding.Default.
			byte[] array = new byte[text4.Length];
			array = System.Text.Encoding.Default.GetBytes(text4);

			ushort userMode = 1000;
			ushort userLen  = System.Convert.ToUInt16(text4.Length);
			TorlevikUi.Wait.WaitStatic.WaitWindow("Ecriture de la clé Unikey..."); // SAFEHASHLANGENG
			num3 = UniKeyDeviceApi.WriteMemory(ref num, ref userMode, ref userLen, array);
			TorlevikUi.Wait.WaitStatic.WaitClear();

			// From here on, failures are only written to the console and the handler returns
			// without a dialog, so the balloon text is left unchanged.
			if (num3 != 0)
			{
				System.Console.WriteLine("Error : When call USB_SWHRD_WritePOBuffer, Return->" + num3);
				return;
			}
			num3 = UniKeyDeviceApi.Logoff(ref num);
			if (num3 != 0)
			{
				System.Console.WriteLine("Error: When call USB_SWHRD_ReleaseHandle, Return->" + num3);
				return;
			}

			// The balloon on the logo box shows the Key, the Company and the parsed Date taken
			// from the decrypted reply.
			DevComponents.DotNetBar.BalloonTip balloonTip = GlobalSettings.ItemHost.tipBalloon;
			PictureBox pictureBox = GlobalSettings.ItemHost.logoBox;
			string[] parts = new string[7];
			parts[0] = Localizer.Translate(GlobalSettings.PrimaryText, "Unikey ", "", "french").TrimEnd(new char[0]);
			parts[1] = " ";
			parts[2] = text7;
			parts[3] = " Société : ";
			parts[4] = text6;
			parts[5] = " Date : ";
			parts[6] = now.ToString();
			balloonTip.SetBalloonText(pictureBox, string.Concat(parts));

			TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, "Unikey updated successfully.", "Unikey met succes bijgewerkt.", "Application des accès mise à jour avec succès.")); // SAFEHASHLANGENG
		}

		/// <summary>
		/// Writes the current Region into the first blank 50-character slot of the device area read
		/// with userMode 500.
		/// </summary>
		internal static void OnRegisterSlotClick(object sender, EventArgs e)
		{
			bool b
			  = TorlevikApi.Api.Answer
			  (
				  Localizer.Translate(GlobalSettings.PrimaryText, 
				  "Libérer l'accès Unikey en cours", // SAFEHASHLANGENG1
					"Etes-vous sûr(e) de vouloir libérer l'accès de la salle sur le boitier Unikey ?",  // SAFEHASHLANGENG2
					"Libérer le boitier Unikey" // SAFEHASHLANGENG3
					),
				  "Annuler" // SAFEHASHLANGENG4
			  );

			if (!b)
			{
				return;
			}
			ArticleInfo info
			  = LicenseReader.ReadLicense(GlobalSettings.Region);
			if (info.Link != "")
			{
				TorlevikUi.Dialogs.Stop(info.Link);
				return;
			}

			long num  = 1L;
			long num2 = 0L;
			uint count = 1u;

			//Add <USB_SWHRD_Find> api Use this api to find device
			uint num3 = UniKeyDeviceApi.FindDevice(ref num, ref num2, ref count);
			if (num3 != 0u)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Unikey, boitier introuvable." + "\r\n" + "\r\n" + "Code retour = " + num3); // SAFEHASHLANGENG
				return;
			}
			ushort num4 = 59608;
			ushort num5 = 16770;
			ushort num6 = 772;
			ushort num7 = 8420;
			num3 = UniKeyDeviceApi.VendorLogon(ref num, ref num4, ref num5, ref num6, ref num7);
			if (num3 != 0u)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Unikey, erreur initialisation." + "\r\n" + "\r\n" + "Code retour = " + num3); // SAFEHASHLANGENG
				return;
			}
		
			// The area is read as 250 bytes, five slots of 50 characters each; NUL characters are
			// stripped from the decoded text.
			byte[] array = new byte[250];
			ushort userMode = 500;
			ushort userLen = 250;

			num3 = UniKeyDeviceApi.ReadMemory(ref num, ref userMode, ref userLen, array);
			if (num3 != 0u)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Unikey erreur lecture." + "\r\n" + "\r\n" + "Code retour = " + num3); // SAFEHASHLANGENG
				return;
			}
			string @string = Encoding.Default.GetString(array).Replace("\0", "");
			// If the padded Region already appears anywhere in the buffer, the handler logs off
			// and stops without writing.
			if (@string.IndexOf(GlobalSettings.Region.PadRight(50)) > -1)
			{
				num3 = UniKeyDeviceApi.Logoff(ref num);
				TorlevikUi.Dialogs.Stop("Le fichier Unikey ne semble pas appartenir à la salle courante !" + "\r\n" + "\r\n" + "Utilisez le logiciel Unikey directement si vous souhaitez libérer l'accès."); // SAFEHASHLANGENG
				return;
			}

			bool flag = false;
			int j;
			// A slot counts as free only when it is exactly 50 spaces, as produced by
			// OnReleaseSlotClick.
			for (j = 1; j <= 5; j++)
			{
				if (@string.Substring((j - 1) * 50, 50) == TorlevikApi.Api.Space(50))
				{
					flag = true;
					break;
				}
			}
			// When no slot is blank, j is reset to 1, so slot 1 is overwritten.
			if (!flag)
			{
				j = 1;
			}

			// The buffer is rebuilt around slot j. For j = 3 it is characters 0–99, then the
			// padded Region, then everything from character 150 on; for j = 5 nothing follows the
			// new slot.
			string text2;
			if (j > 1)
			{
				text2 = @string.Substring(0, (j - 1) * 50);
			}
			else
			{
				text2 = "";
			}
			text2 += GlobalSettings.Region.PadRight(50);
			if (j < 5)
			{
				text2 = text2 + @string.Substring(j * 50, @string.Length - j * 50);
			}

			array = new byte[250];
			array = Encoding.Default.GetBytes(text2);

			userMode = 500;
			userLen = 250;
			TorlevikUi.Wait.WaitStatic.WaitWindow("Ecriture de la clé Unikey...");

			num3 = UniKeyDeviceApi.WriteMemory(ref num, ref userMode, ref userLen, array);
			TorlevikUi.Wait.WaitStatic.WaitClear();
			if (num3 != 0u)
			{
				Console.WriteLine("Error : When call USB_SWHRD_WritePOBuffer, Return->" + num3);
				return;
			}
			num3 = UniKeyDeviceApi.Logoff(
			  ref num
			);
			if (num3 != 0u)
			{
				Console.WriteLine("Error: When call USB_SWHRD_ReleaseHandle, Return->" + num3);
				return;
			}
		
			// Once the write and logoff succeed, the license connection is checked again.
			bool test = LicenseGuard.CheckConnection(false);
		}

		/// <summary>
		/// Reverses OnRegisterSlotClick by replacing the slot that holds the padded Region with 50
		/// spaces.
		/// </summary>
		internal static void OnReleaseSlotClick(object sender, EventArgs e)
		{
			bool b
			  = TorlevikApi.Api.Answer
			  (
				  Localizer.Translate(GlobalSettings.PrimaryText, 
				  "Retirer la salle du boitier Unikey", // SAFEHASHLANGENG1
					"Etes-vous sûr(e) de vouloir retirer la salle courante du boitier Unikey ?",  // SAFEHASHLANGENG2
					"Retirer la salle" // SAFEHASHLANGENG3
					),
				  "Annuler" // SAFEHASHLANGENG4
			  );

			if (!b)
			{
				return;
			}
			ArticleInfo info
			  = LicenseReader.ReadLicense(GlobalSettings.Region);
			if (info.Link != "")
			{
				// Only the exact expiry message from ReadLicense is let through, so a room whose
				// license has expired can still be removed; any other Link text stops the handler.
				if (info.Link != "La licence Unikey de cette salle a expiré.") // SAFEHASHLANGENG
				{
					TorlevikUi.Dialogs.Stop(info.Link);
					return;
				}
			}

			long num  = 1L;
			long num2 = 0L;
			uint count = 1u;

			//Add <USB_SWHRD_Find> api Use this api to find device
			uint num3 = UniKeyDeviceApi.FindDevice(ref num, ref num2, ref count);
			if (num3 != 0u)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Unikey, boitier introuvable." + "\r\n" + "\r\n" + "Code retour = " + num3); // SAFEHASHLANGENG
				return;
			}
			ushort num4 = 59608;
			ushort num5 = 16770;
			ushort num6 = 772;
			ushort num7 = 8420;
			num3 = UniKeyDeviceApi.VendorLogon(ref num, ref num4, ref num5, ref num6, ref num7);
			if (num3 != 0u)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Unikey, erreur initialisation." + "\r\n" + "\r\n" + "Code retour = " + num3); // SAFEHASHLANGENG
				return;
			}

			byte[] array = new byte[250];
			ushort userMode = 500;
			ushort userLen = 250;

			num3 = UniKeyDeviceApi.ReadMemory(ref num, ref userMode, ref userLen, array);
			if (num3 != 0u)
			{
				TorlevikUi.Wait.WaitStatic.WaitClear();
				TorlevikUi.Dialogs.Stop("Unikey erreur lecture." + "\r\n" + "\r\n" + "Code retour = " + num3); // SAFEHASHLANGENG
				return;
			}
			string @string = Encoding.Default.GetString(array).Replace("\0", "");

			bool flag = false;
			int j;
			// The comparison is made slot by slot against Region padded to 50 characters, so a
			// match must sit exactly on a slot boundary.
			for (j = 1; j <= 5; j++)
			{
				if (@string.Substring((j - 1) * 50, 50) == GlobalSettings.Region.PadRight(50))
				{
					flag = true;
					break;
				}
			}
			// When no slot matches, the handler logs off and reports that the room is not
			// registered, leaving the device memory unchanged.
			if (!flag)
			{
				num3 = UniKeyDeviceApi.Logoff(ref num);
				TorlevikUi.Dialogs.Stop("La salle courante n'est pas enregistrée sur le boitier Unikey."); // SAFEHASHLANGENG
				return;
			}

			string text2;
			if (j > 1)
			{
				text2 = @string.Substring(0, (j - 1) * 50);
			}
			else
			{
				text2 = "";
			}
			// The same splice as in OnRegisterSlotClick puts 50 spaces in slot j, which makes that
			// slot free for a later registration.
			text2 += TorlevikApi.Api.Space(50);
			if (j < 5)
			{
				text2 = text2 + @string.Substring(j * 50, @string.Length - j * 50);
			}

			array = new byte[250];
			array = Encoding.Default.GetBytes(text2);

			userMode = 500;
			userLen = 250;
			TorlevikUi.Wait.WaitStatic.WaitWindow("Ecriture de la clé Unikey...");

			num3 = UniKeyDeviceApi.WriteMemory(ref num, ref userMode, ref userLen, array);
			TorlevikUi.Wait.WaitStatic.WaitClear();
			if (num3 != 0u)
			{
				Console.WriteLine("Error : When call USB_SWHRD_WritePOBuffer, Return->" + num3);
				return;
			}
			num3 = UniKeyDeviceApi.Logoff(ref num);
			if (num3 != 0u)
			{
				Console.WriteLine("Error: When call USB_SWHRD_ReleaseHandle, Return->" + num3);
				return;
			}

			bool test = LicenseGuard.CheckConnection(false);
		}
	}
}
