/*
 * Gathers the helpers the gore and healing scripts share: wrappers over game natives for ped
 * bones, last damage, animation time, weapon groups and ground decals, plus handling of the medkit
 * prop held in PlayerHealing.medkit. It also owns the settings file scripts/More Gore
 * Settings.xml. CreateSettings writes a default file, and LoadSettings reads it into static fields
 * of Main and PlayerHealing and rebuilds the weaponBleed table that the per-weapon getters search.
 * AddNewWeaponToXML appends a weapon to the file and clears Main.settingsLoaded, which
 * LoadSettings sets to true again after its next complete read. Until a load fills weaponBleed,
 * the getters return their fallback values.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace MoreGore
{
	/// <summary>
	/// Static so the methods taking this can be called as extension methods on Ped and
	/// Utils.WeaponHash; weaponBleed and random are process-wide state shared by every caller.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Asks the game for the world position of one of the ped's bones. The three zero arguments
		/// give no offset from the bone, so the result is the bone's own position.
		/// </summary>
		public static Vector3 GetPedBonePosition(this Ped p, int bone)
		{
			return Function.Call<Vector3>(Hash.GET_PED_BONE_COORDS, new InputArgument[]
			{
				p,
				bone,
				0f,
				0f,
				0f
			});
		}

		/// <summary>
		/// Reads the ped's most recently damaged bone through an output argument. The native's bool
		/// result is discarded, so when it reports no bone the method still returns whatever the
		/// output argument holds, with no separate failure signal.
		/// </summary>
		public static int GetLastDamagedBone(this Ped p)
		{
			var b = new OutputArgument();
			Function.Call<bool>(Hash.GET_PED_LAST_DAMAGE_BONE, new InputArgument[]
			{
				p,
				b
			});
			return b.GetResult<int>();
		}

		/// <summary>
		/// Builds a spot on the ground under a bone: X and Y come from the bone's position, and Z
		/// is replaced by World.GetGroundHeight at that position. The bone position is fetched once
		/// per use, so this makes three bone queries.
		/// </summary>
		public static Vector3 GetGroundPositionForBlood(this Ped p, int b)
		{
			return new Vector3(p.GetPedBonePosition(b).X, p.GetPedBonePosition(b).Y, World.GetGroundHeight(p.GetPedBonePosition(b)));
		}

		/// <summary>
		/// Returns the current time of the named animation on the player character only; other peds
		/// cannot be queried through this helper.
		/// </summary>
		public static float GetAnimTime(string animDict, string animName)
		{
			return Function.Call<float>(Hash.GET_ENTITY_ANIM_CURRENT_TIME, new InputArgument[]
			{
				Game.Player.Character,
				animDict,
				animName
			});
		}

		/// <summary>
		/// Creates the medkit prop at the player's right finger bone, stores it in the shared
		/// PlayerHealing.medkit field and attaches it to that bone. DetachMedkit is the counterpart
		/// that releases it and clears the field.
		/// </summary>
		public static void SpawnMedkit()
		{
			// Vehicles within 5 units of the player are marked persistent only for the length of
			// the prop creation.
			foreach (Vehicle vehicle in World.GetNearbyVehicles(Game.Player.Character.Position, 5f))
			{
				vehicle.IsPersistent = true;
			}
			PlayerHealing.medkit = World.CreateProp("prop_ld_health_pack", Game.Player.Character.Bones[Bone.SkelRightFinger30].Position, true, false);
			// The same radius query runs again after creation and sets each found vehicle to
			// non-persistent. This includes any vehicle that was already persistent before the
			// first loop.
			foreach (Vehicle vehicle2 in World.GetNearbyVehicles(Game.Player.Character.Position, 5f))
			{
				vehicle2.IsPersistent = false;
			}
			// The attach step runs only when the new prop is not already attached. It uses no
			// offset and a 90 degree rotation about Y relative to the bone.
			if (!PlayerHealing.medkit.IsAttached())
			{
				PlayerHealing.medkit.AttachTo(Game.Player.Character.Bones[Bone.SkelRightFinger30], new Vector3(0f, 0f, 0f), new Vector3(0f, 90f, 0f));
			}
		}

		/// <summary>
		/// Releases the medkit only when one exists and is attached to the player character.
		/// Otherwise PlayerHealing.medkit is left as it is, so a prop attached to something else
		/// keeps its reference.
		/// </summary>
		public static void DetachMedkit()
		{
			if (PlayerHealing.medkit != null && PlayerHealing.medkit.IsAttachedTo(Game.Player.Character))
			{
				// The prop is handed back to the game before it is detached, and the field is then
				// cleared so that repeated calls fail the null check above.
				PlayerHealing.medkit.MarkAsNoLongerNeeded();
				PlayerHealing.medkit.Detach();
				PlayerHealing.medkit = null;
			}
		}

		/// <summary>
		/// Decides whether the player may start healing. The player must first need it: either a
		/// key of Main.pedWoundBleedRateTimers has the player character as its first item, or
		/// health is below maximum. With neither, the result is false whatever else holds.
		/// </summary>
		public static bool IsReadyForHealing()
		{
			if (Main.pedWoundBleedRateTimers.Any(m => m.Key.Item1 == Game.Player.Character) || Game.Player.Character.Health < Game.Player.Character.MaxHealth)
			{
				// With PlayerHealing.instantHeal set, any needed heal is allowed at once.
				// Otherwise every state check below must pass, and the first failing one ends the
				// chain; for example, a wounded player who is aiming gets false.
				if (!PlayerHealing.instantHeal)
				{
					// Requires control of the character, not getting up, neither task id reported
					// active by GET_IS_TASK_ACTIVE, and not climbing, airborne or aiming.
					return Game.Player.CanControlCharacter
						&& !Game.Player.Character.IsGettingUp
						&& !Function.Call<bool>(Hash.GET_IS_TASK_ACTIVE, new InputArgument[]
						{
							Game.Player.Character,
							160
						})
						&& !Function.Call<bool>(Hash.GET_IS_TASK_ACTIVE, new InputArgument[]
						{
							Game.Player.Character,
							2
						})
						&& !Game.Player.Character.IsClimbing
						&& !Game.Player.Character.IsInAir
						&& !Game.Player.Character.IsAiming;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the body-shot bleed rate (Item2) of the first weaponBleed entry for this weapon.
		/// An unlisted weapon gives 0.0, including any call before LoadSettings has filled the
		/// list. LoadSettings keeps one entry per weapon, so the first match is the only one.
		/// </summary>
		public static double GetWeaponBaseBleedRate(this Utils.WeaponHash w)
		{
			if (weaponBleed.Any(m => m.Item1 == w))
			{
				return weaponBleed.FirstOrDefault(m => m.Item1 == w).Item2;
			}
			return 0.0;
		}

		/// <summary>
		/// Same lookup as GetWeaponBaseBleedRate, but returns the headshot bleed rate from Item3;
		/// an unlisted weapon gives 0.0.
		/// </summary>
		public static double GetWeaponHeadshotBleedRate(this Utils.WeaponHash w)
		{
			if (weaponBleed.Any(m => m.Item1 == w))
			{
				return weaponBleed.FirstOrDefault(m => m.Item1 == w).Item3;
			}
			return 0.0;
		}

		/// <summary>
		/// Returns the stored body-shot size array (Item4), which LoadSettings fills as minimum
		/// then maximum from BloodSizeMinimum and BloodSizeMaximum. The array is the one held in
		/// weaponBleed, so writing into it changes the loaded settings until the next load.
		/// </summary>
		public static float[] GetBaseBleedSizes(this Utils.WeaponHash w)
		{
			if (weaponBleed.Any(m => m.Item1 == w))
			{
				return weaponBleed.FirstOrDefault(m => m.Item1 == w).Item4;
			}
			// An unlisted weapon gets a new array on each call, so a caller may change it without
			// touching the table.
			return new float[]
			{
				0.05f,
				0.25f,
				0.05f,
				0.25f
			};
		}

		/// <summary>
		/// Headshot counterpart of GetBaseBleedSizes: returns Item5, filled from
		/// HeadshotBloodSizeMinimum and HeadshotBloodSizeMaximum and shared with the table in the
		/// same way.
		/// </summary>
		public static float[] GetHeadshotBleedSizes(this Utils.WeaponHash w)
		{
			if (weaponBleed.Any(m => m.Item1 == w))
			{
				return weaponBleed.FirstOrDefault(m => m.Item1 == w).Item5;
			}
			// Fallback for an unlisted weapon, newly allocated on each call.
			return new float[]
			{
				0.1f,
				0.2f,
				0.1f,
				0.2f
			};
		}

		/// <summary>
		/// Walks weaponBleed in list order, which is the order of the Weapon elements in the
		/// settings file, and returns the first weapon the ped reports having been damaged by. If
		/// several listed weapons damaged the ped, the earlier file entry wins, not the most recent
		/// hit. Weapons absent from the table are never reported.
		/// </summary>
		public static Utils.WeaponHash GetLastWeaponDamagedBy(this Ped p)
		{
			foreach (Tuple<Utils.WeaponHash, double, double, float[], float[]> entry in weaponBleed)
			{
				// The cast keeps the numeric value, so each listed hash is checked as the
				// library's weapon hash with that same number.
				if (p.HasBeenDamagedBy((GTA.WeaponHash)entry.Item1))
				{
					return entry.Item1;
				}
			}
			// Zero means that no listed weapon matched or that the table is empty. Zero is not a
			// member of WeaponHash, so the getters treat it as unlisted unless the file has an
			// entry with Hash 0.
			return (Utils.WeaponHash)0U;
		}

		/// <summary>
		/// Passes the hash to the game and returns the weapon group it reports, converted to the
		/// library's WeaponGroup type.
		/// </summary>
		public static WeaponGroup GetWeaponsGroup(this Utils.WeaponHash w)
		{
			return Function.Call<WeaponGroup>(Hash.GET_WEAPONTYPE_GROUP, new InputArgument[]
			{
				w
			});
		}

		/// <summary>
		/// Places a decal of the given type on the ground below pos: X and Y are kept and Z is
		/// replaced by World.GetGroundHeight(pos). Width, height, colour coefficients, opacity and
		/// timeout pass through unchanged, and by default give a 1 by 1 decal with 0.1
		/// coefficients, opacity 1 and timeout 20. The handle the native returns is discarded, so
		/// callers get no reference to the decal.
		/// </summary>
		public static void CreateDecal(Vector3 pos, Utils.DecalTypes decalType, float width = 1f, float height = 1f, float rCoef = 0.1f, float gCoef = 0.1f, float bCoef = 0.1f, float opacity = 1f, float timeout = 20f)
		{
			// The fixed values after the position are the same for every decal; only the arguments
			// from width onward vary per call.
			Function.Call<int>(Hash.ADD_DECAL, new InputArgument[]
			{
				(int)decalType,
				pos.X,
				pos.Y,
				World.GetGroundHeight(pos),
				0,
				0,
				-1.0,
				0,
				1.0,
				0,
				width,
				height,
				rCoef,
				gCoef,
				bCoef,
				opacity,
				timeout,
				0,
				0,
				0
			});
		}

		public static float NextFloat(float min, float max)
		{
			// The result lies in [min, max), e.g. min 0.05 and max 0.25 give 0.05 plus a fraction
			// of 0.2.
			return (float)(random.NextDouble() * (max - min) + min);
		}

		/// <summary>
		/// Reports whether the file can be opened for exclusive read/write access right now. Any
		/// IOException counts as locked, and FileNotFoundException derives from IOException, so a
		/// missing file also returns true. Exceptions of other types, such as
		/// UnauthorizedAccessException, are not caught and reach the caller.
		/// </summary>
		public static bool IsFileLocked(FileInfo file)
		{
			FileStream fileStream = null;
			try
			{
				fileStream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
			}
			catch (IOException)
			{
				return true;
			}
			finally
			{
				// The probe stream is closed on every path that opened it, so the check itself
				// does not leave the file locked.
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
			return false;
		}

		/// <summary>
		/// Appends a Weapon element for the given weapon to the settings file, with the same
		/// defaults CreateSettings writes, unless an entry already exists. The file is loaded
		/// outside the try block, so a missing or malformed file throws to the caller instead of
		/// showing a notification.
		/// </summary>
		public static void AddNewWeaponToXML(Utils.WeaponHash weapon)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load("scripts/More Gore Settings.xml");
			bool alreadyListed = false;
			// The match compares the Hash attribute text with weapon.ToString(), so an existing
			// entry written as a plain number does not match a named weapon. LoadSettings then
			// keeps whichever of the two entries comes first. A notification appears for each
			// matching element.
			foreach (XmlNode listedWeapon in xmlDocument.SelectNodes("//Weapons/Weapon"))
			{
				if (listedWeapon.Attributes["Hash"].Value == weapon.ToString())
				{
					alreadyListed = true;
					GTA.UI.Notification.Show("Weapon already exists!", false);
				}
			}
			if (!alreadyListed)
			{
				try
				{
					// An exception from here on, including a null Weapons node at the AppendChild
					// call, shows the error notification. The file stays unwritten unless the
					// failure happens in the save itself.
					XmlNode weapons = xmlDocument.SelectSingleNode("//Weapons");
					Enum.Parse(typeof(Utils.WeaponHash), weapon.ToString());
					XmlNode newWeapon = xmlDocument.CreateElement("Weapon");
					XmlAttribute xmlAttribute = xmlDocument.CreateAttribute("Hash");
					// ToString gives the member name for a named value. A value that is not a
					// member becomes its decimal digits, which LoadSettings can still parse back.
					xmlAttribute.Value = weapon.ToString();
					newWeapon.Attributes.Append(xmlAttribute);
					XmlAttribute xmlAttribute2 = xmlDocument.CreateAttribute("BleedRate");
					xmlAttribute2.Value = "30";
					newWeapon.Attributes.Append(xmlAttribute2);
					XmlAttribute xmlAttribute3 = xmlDocument.CreateAttribute("BloodSizeMinimum");
					xmlAttribute3.Value = "0.05";
					newWeapon.Attributes.Append(xmlAttribute3);
					XmlAttribute xmlAttribute4 = xmlDocument.CreateAttribute("BloodSizeMaximum");
					xmlAttribute4.Value = "0.25";
					newWeapon.Attributes.Append(xmlAttribute4);
					XmlAttribute xmlAttribute5 = xmlDocument.CreateAttribute("HeadshotBleedRate");
					xmlAttribute5.Value = "70";
					newWeapon.Attributes.Append(xmlAttribute5);
					XmlAttribute xmlAttribute6 = xmlDocument.CreateAttribute("HeadshotBloodSizeMinimum");
					xmlAttribute6.Value = "0.2";
					newWeapon.Attributes.Append(xmlAttribute6);
					XmlAttribute xmlAttribute7 = xmlDocument.CreateAttribute("HeadshotBloodSizeMaximum");
					xmlAttribute7.Value = "0.45";
					newWeapon.Attributes.Append(xmlAttribute7);
					weapons.AppendChild(newWeapon);
					GTA.UI.Notification.Show("~r~" + Game.Player.Character.Weapons.Current.Hash.ToString() + "~w~ has been added to More Gore Settings.xml! \r\nPlease wait a few seconds so More Gore Settings.xml can be reloaded.", false);
					// The writer is disposed at once, so the file is closed before LoadSettings checks it.
					using (XmlWriter writer = XmlWriter.Create("scripts/More Gore Settings.xml", new XmlWriterSettings
					{
						Indent = true,
						NewLineOnAttributes = true
					}))
						xmlDocument.Save(writer);
					// Clearing the flag marks the in-memory settings as stale; LoadSettings sets
					// it to true again once it has read the new file.
					Main.settingsLoaded = false;
				}
				catch
				{
					GTA.UI.Notification.Show("There was an issue adding " + weapon.ToString() + " to the .xml!", false);
				}
			}
		}

		/// <summary>
		/// Builds the default settings document and writes it to scripts/More Gore Settings.xml,
		/// replacing any existing file. The layout is a MoreGore root holding Options and Weapons.
		/// Attribute names must stay in step with the keys LoadSettings reads, because an attribute
		/// absent from the file makes LoadSettings fail on that lookup.
		/// </summary>
		public static void CreateSettings()
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlNode root = xmlDocument.CreateElement("MoreGore");
			xmlDocument.AppendChild(root);
			XmlNode options = xmlDocument.CreateElement("Options");
			root.AppendChild(options);
			XmlNode weapons = xmlDocument.CreateElement("Weapons");
			root.AppendChild(weapons);
			XmlNode newChild = xmlDocument.CreateElement("Healing");
			XmlAttribute xmlAttribute = xmlDocument.CreateAttribute("PlayerHealKey");
			xmlAttribute.Value = "H";
			newChild.Attributes.Append(xmlAttribute);
			// Healing is appended to Options more than once below. Appending a node that is
			// already a child moves it to the end, so Options still holds a single Healing
			// element.
			options.AppendChild(newChild);
			XmlAttribute xmlAttribute2 = xmlDocument.CreateAttribute("PlayerHealButtonModifier");
			// The controller values are written as ControllerKeybinds member names, the form
			// LoadSettings parses.
			xmlAttribute2.Value = "DPadRight";
			newChild.Attributes.Append(xmlAttribute2);
			XmlAttribute xmlAttribute3 = xmlDocument.CreateAttribute("PlayerHealButton");
			xmlAttribute3.Value = "A";
			newChild.Attributes.Append(xmlAttribute3);
			options.AppendChild(newChild);
			XmlAttribute xmlAttribute4 = xmlDocument.CreateAttribute("PlayerHealAmount");
			// Decimal values use a dot separator, which matches the invariant-culture parsing in
			// LoadSettings.
			xmlAttribute4.Value = "0.12";
			newChild.Attributes.Append(xmlAttribute4);
			XmlAttribute xmlAttribute5 = xmlDocument.CreateAttribute("PlayHealingAnimation");
			// Booleans are written as True and False, which bool.Parse accepts in any letter case.
			xmlAttribute5.Value = "True";
			newChild.Attributes.Append(xmlAttribute5);
			XmlAttribute xmlAttribute6 = xmlDocument.CreateAttribute("CanPlayerRegenHealth");
			xmlAttribute6.Value = "False";
			newChild.Attributes.Append(xmlAttribute6);
			options.AppendChild(newChild);
			XmlAttribute xmlAttribute7 = xmlDocument.CreateAttribute("InstantHeal");
			xmlAttribute7.Value = "False";
			newChild.Attributes.Append(xmlAttribute7);
			XmlAttribute xmlAttribute8 = xmlDocument.CreateAttribute("ClearBloodDamageAtFullHealth");
			xmlAttribute8.Value = "True";
			newChild.Attributes.Append(xmlAttribute8);
			XmlNode newChild2 = xmlDocument.CreateElement("Other");
			XmlAttribute xmlAttribute9 = xmlDocument.CreateAttribute("CanPedWrithe");
			xmlAttribute9.Value = "False";
			newChild2.Attributes.Append(xmlAttribute9);
			XmlAttribute xmlAttribute10 = xmlDocument.CreateAttribute("PedHealthToPlayInjuredRagdoll");
			xmlAttribute10.Value = "10";
			newChild2.Attributes.Append(xmlAttribute10);
			XmlAttribute xmlAttribute11 = xmlDocument.CreateAttribute("CanPedPlayInjuredPainAudio");
			xmlAttribute11.Value = "False";
			newChild2.Attributes.Append(xmlAttribute11);
			XmlAttribute xmlAttribute12 = xmlDocument.CreateAttribute("CanPlayerBleed");
			xmlAttribute12.Value = "True";
			newChild2.Attributes.Append(xmlAttribute12);
			options.AppendChild(newChild2);
			XmlNode newChild3 = xmlDocument.CreateElement("BloodAppearance");
			XmlAttribute xmlAttribute13 = xmlDocument.CreateAttribute("Red");
			xmlAttribute13.Value = "50";
			newChild3.Attributes.Append(xmlAttribute13);
			XmlAttribute xmlAttribute14 = xmlDocument.CreateAttribute("Green");
			xmlAttribute14.Value = "5";
			newChild3.Attributes.Append(xmlAttribute14);
			XmlAttribute xmlAttribute15 = xmlDocument.CreateAttribute("Blue");
			xmlAttribute15.Value = "5";
			newChild3.Attributes.Append(xmlAttribute15);
			XmlAttribute xmlAttribute16 = xmlDocument.CreateAttribute("Opacity");
			xmlAttribute16.Value = "255";
			newChild3.Attributes.Append(xmlAttribute16);
			XmlAttribute xmlAttribute17 = xmlDocument.CreateAttribute("Timeout");
			xmlAttribute17.Value = "20";
			newChild3.Attributes.Append(xmlAttribute17);
			options.AppendChild(newChild3);
			XmlNode newChild4 = xmlDocument.CreateElement("BleedOut");
			XmlAttribute xmlAttribute18 = xmlDocument.CreateAttribute("HealthLossRate");
			xmlAttribute18.Value = "0.175";
			newChild4.Attributes.Append(xmlAttribute18);
			XmlAttribute xmlAttribute19 = xmlDocument.CreateAttribute("PlayerHealthLossRate");
			xmlAttribute19.Value = "0.175";
			newChild4.Attributes.Append(xmlAttribute19);
			options.AppendChild(newChild4);
			// Vehicles and FallsNCollisions share one attribute set: two minimum speeds, upper
			// speed limits for small, medium and large damage, and a bleed rate and blood size
			// range for each band. The speeds default to 15, 25, 25, 35 and 45 in both sections;
			// only the bleed rates and blood sizes differ.
			XmlNode newChild5 = xmlDocument.CreateElement("Vehicles");
			XmlAttribute xmlAttribute20 = xmlDocument.CreateAttribute("MinimumSpeed");
			xmlAttribute20.Value = "15";
			newChild5.Attributes.Append(xmlAttribute20);
			XmlAttribute xmlAttribute21 = xmlDocument.CreateAttribute("MinimumSpeedForBleed");
			xmlAttribute21.Value = "25";
			newChild5.Attributes.Append(xmlAttribute21);
			XmlAttribute xmlAttribute22 = xmlDocument.CreateAttribute("MaximumSpeedForSmallDamage");
			xmlAttribute22.Value = "25";
			newChild5.Attributes.Append(xmlAttribute22);
			XmlAttribute xmlAttribute23 = xmlDocument.CreateAttribute("SmallDamageBleedRate");
			xmlAttribute23.Value = "60";
			newChild5.Attributes.Append(xmlAttribute23);
			XmlAttribute xmlAttribute24 = xmlDocument.CreateAttribute("SmallDamageMinimumBloodSize");
			xmlAttribute24.Value = "0.15";
			newChild5.Attributes.Append(xmlAttribute24);
			XmlAttribute xmlAttribute25 = xmlDocument.CreateAttribute("SmallDamageMaximumBloodSize");
			xmlAttribute25.Value = "0.35";
			newChild5.Attributes.Append(xmlAttribute25);
			XmlAttribute xmlAttribute26 = xmlDocument.CreateAttribute("MaximumSpeedForMediumDamage");
			xmlAttribute26.Value = "35";
			newChild5.Attributes.Append(xmlAttribute26);
			XmlAttribute xmlAttribute27 = xmlDocument.CreateAttribute("MediumDamageBleedRate");
			xmlAttribute27.Value = "90";
			newChild5.Attributes.Append(xmlAttribute27);
			XmlAttribute xmlAttribute28 = xmlDocument.CreateAttribute("MediumDamageMinimumBloodSize");
			xmlAttribute28.Value = "0.35";
			newChild5.Attributes.Append(xmlAttribute28);
			XmlAttribute xmlAttribute29 = xmlDocument.CreateAttribute("MediumDamageMaximumBloodSize");
			xmlAttribute29.Value = "0.65";
			newChild5.Attributes.Append(xmlAttribute29);
			XmlAttribute xmlAttribute30 = xmlDocument.CreateAttribute("MaximumSpeedForLargeDamage");
			xmlAttribute30.Value = "45";
			newChild5.Attributes.Append(xmlAttribute30);
			XmlAttribute xmlAttribute31 = xmlDocument.CreateAttribute("LargeDamageBleedRate");
			xmlAttribute31.Value = "115";
			newChild5.Attributes.Append(xmlAttribute31);
			XmlAttribute xmlAttribute32 = xmlDocument.CreateAttribute("LargeDamageMinimumBloodSize");
			xmlAttribute32.Value = "0.65";
			newChild5.Attributes.Append(xmlAttribute32);
			XmlAttribute xmlAttribute33 = xmlDocument.CreateAttribute("LargeDamageMaximumBloodSize");
			xmlAttribute33.Value = "0.95";
			newChild5.Attributes.Append(xmlAttribute33);
			options.AppendChild(newChild5);
			XmlNode newChild6 = xmlDocument.CreateElement("FallsNCollisions");
			XmlAttribute xmlAttribute34 = xmlDocument.CreateAttribute("MinimumSpeed");
			xmlAttribute34.Value = "15";
			newChild6.Attributes.Append(xmlAttribute34);
			XmlAttribute xmlAttribute35 = xmlDocument.CreateAttribute("MinimumSpeedForBleed");
			xmlAttribute35.Value = "25";
			newChild6.Attributes.Append(xmlAttribute35);
			XmlAttribute xmlAttribute36 = xmlDocument.CreateAttribute("MaximumSpeedForSmallDamage");
			xmlAttribute36.Value = "25";
			newChild6.Attributes.Append(xmlAttribute36);
			XmlAttribute xmlAttribute37 = xmlDocument.CreateAttribute("SmallDamageBleedRate");
			xmlAttribute37.Value = "20";
			newChild6.Attributes.Append(xmlAttribute37);
			XmlAttribute xmlAttribute38 = xmlDocument.CreateAttribute("SmallDamageMinimumBloodSize");
			xmlAttribute38.Value = "0.05";
			newChild6.Attributes.Append(xmlAttribute38);
			XmlAttribute xmlAttribute39 = xmlDocument.CreateAttribute("SmallDamageMaximumBloodSize");
			xmlAttribute39.Value = "0.15";
			newChild6.Attributes.Append(xmlAttribute39);
			XmlAttribute xmlAttribute40 = xmlDocument.CreateAttribute("MaximumSpeedForMediumDamage");
			xmlAttribute40.Value = "35";
			newChild6.Attributes.Append(xmlAttribute40);
			XmlAttribute xmlAttribute41 = xmlDocument.CreateAttribute("MediumDamageBleedRate");
			xmlAttribute41.Value = "40";
			newChild6.Attributes.Append(xmlAttribute41);
			XmlAttribute xmlAttribute42 = xmlDocument.CreateAttribute("MediumDamageMinimumBloodSize");
			xmlAttribute42.Value = "0.15";
			newChild6.Attributes.Append(xmlAttribute42);
			XmlAttribute xmlAttribute43 = xmlDocument.CreateAttribute("MediumDamageMaximumBloodSize");
			xmlAttribute43.Value = "0.35";
			newChild6.Attributes.Append(xmlAttribute43);
			XmlAttribute xmlAttribute44 = xmlDocument.CreateAttribute("MaximumSpeedForLargeDamage");
			xmlAttribute44.Value = "45";
			newChild6.Attributes.Append(xmlAttribute44);
			XmlAttribute xmlAttribute45 = xmlDocument.CreateAttribute("LargeDamageBleedRate");
			xmlAttribute45.Value = "60";
			newChild6.Attributes.Append(xmlAttribute45);
			XmlAttribute xmlAttribute46 = xmlDocument.CreateAttribute("LargeDamageMinimumBloodSize");
			xmlAttribute46.Value = "0.35";
			newChild6.Attributes.Append(xmlAttribute46);
			XmlAttribute xmlAttribute47 = xmlDocument.CreateAttribute("LargeDamageMaximumBloodSize");
			xmlAttribute47.Value = "0.55";
			newChild6.Attributes.Append(xmlAttribute47);
			options.AppendChild(newChild6);
			// Writes one Weapon element per WeaponHashForXMLCreation member. Enum.GetValues
			// returns members sorted by unsigned value, so weapons are written by hash number
			// rather than in declaration order; Wrench at 419712736 comes before Knife at
			// 2578778090. That order later decides which weapon GetLastWeaponDamagedBy checks
			// first.
			foreach (Utils.WeaponHashForXMLCreation weaponHashForXMLCreation in Enum.GetValues(typeof(Utils.WeaponHashForXMLCreation)))
			{
				XmlNode newWeapon = xmlDocument.CreateElement("Weapon");
				XmlAttribute xmlAttribute48 = xmlDocument.CreateAttribute("Hash");
				// The Hash attribute holds the member name, which LoadSettings parses into
				// WeaponHash by the same name.
				xmlAttribute48.Value = weaponHashForXMLCreation.ToString();
				newWeapon.Attributes.Append(xmlAttribute48);
				XmlAttribute xmlAttribute49 = xmlDocument.CreateAttribute("BleedRate");
				xmlAttribute49.Value = "30";
				newWeapon.Attributes.Append(xmlAttribute49);
				XmlAttribute xmlAttribute50 = xmlDocument.CreateAttribute("BloodSizeMinimum");
				xmlAttribute50.Value = "0.05";
				newWeapon.Attributes.Append(xmlAttribute50);
				XmlAttribute xmlAttribute51 = xmlDocument.CreateAttribute("BloodSizeMaximum");
				xmlAttribute51.Value = "0.25";
				newWeapon.Attributes.Append(xmlAttribute51);
				XmlAttribute xmlAttribute52 = xmlDocument.CreateAttribute("HeadshotBleedRate");
				xmlAttribute52.Value = "70";
				newWeapon.Attributes.Append(xmlAttribute52);
				XmlAttribute xmlAttribute53 = xmlDocument.CreateAttribute("HeadshotBloodSizeMinimum");
				xmlAttribute53.Value = "0.2";
				newWeapon.Attributes.Append(xmlAttribute53);
				XmlAttribute xmlAttribute54 = xmlDocument.CreateAttribute("HeadshotBloodSizeMaximum");
				xmlAttribute54.Value = "0.45";
				newWeapon.Attributes.Append(xmlAttribute54);
				weapons.AppendChild(newWeapon);
			}
			// Indent and NewLineOnAttributes put each attribute on its own line. Disposing the
			// writer closes the file, so a following IsFileLocked check can open it.
			using (XmlWriter writer = XmlWriter.Create("scripts/More Gore Settings.xml", new XmlWriterSettings
			{
				Indent = true,
				NewLineOnAttributes = true
			}))
				xmlDocument.Save(writer);
		}

		/// <summary>
		/// Reads the settings file into the static fields of PlayerHealing and Main, rebuilds
		/// weaponBleed, and then sets Main.settingsLoaded. When IsFileLocked reports the file busy
		/// or missing, nothing happens and the flag keeps its value, so the call can be repeated
		/// later. Invalid key and button names fall back to defaults with a notification, and
		/// invalid weapon hashes are skipped. Any other absent or unparsable attribute throws out
		/// of the method before the flag is set.
		/// </summary>
		public static void LoadSettings()
		{
			if (!Utils.IsFileLocked(new FileInfo("scripts/More Gore Settings.xml")))
			{
				// The table is emptied before reading, so an exception part-way leaves only the
				// weapons read so far, and the getters fall back for the rest.
				weaponBleed.Clear();
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load("scripts/More Gore Settings.xml");
				// Each section is read in a loop over all matching nodes. A section that is absent
				// leaves the previous values in place, and when a section appears more than once
				// the last one wins.
				foreach (XmlNode healing in xmlDocument.SelectNodes("//Options/Healing"))
				{
					try
					{
						// Key names go through Enum.Parse, which is case-sensitive here and also
						// accepts a numeric value. A failure shows the text and falls back to H.
						PlayerHealing.playerHealKey = (Keys)Enum.Parse(typeof(Keys), healing.Attributes["PlayerHealKey"].Value);
					}
					catch
					{
						GTA.UI.Notification.Show(healing.Attributes["PlayerHealKey"].Value + " is not a valid key!", false);
						PlayerHealing.playerHealKey = Keys.H;
					}
					try
					{
						// Button names must match a ControllerKeybinds member exactly; the
						// fallbacks are DPadRight for the modifier and A for the button.
						PlayerHealing.playerHealButtonModifier = (Utils.ControllerKeybinds)Enum.Parse(typeof(Utils.ControllerKeybinds), healing.Attributes["PlayerHealButtonModifier"].Value);
					}
					catch
					{
						GTA.UI.Notification.Show(healing.Attributes["PlayerHealButtonModifier"].Value + " is not a valid button! Check the readme for a list of available buttons.", false);
						PlayerHealing.playerHealButtonModifier = Utils.ControllerKeybinds.DPadRight;
					}
					try
					{
						PlayerHealing.playerHealButton = (Utils.ControllerKeybinds)Enum.Parse(typeof(Utils.ControllerKeybinds), healing.Attributes["PlayerHealButton"].Value);
					}
					catch
					{
						GTA.UI.Notification.Show(healing.Attributes["PlayerHealButton"].Value + " is not a valid button! Check the readme for a list of available buttons.", false);
						PlayerHealing.playerHealButton = Utils.ControllerKeybinds.A;
					}
					// Numbers are parsed with the invariant culture, so the file needs a dot as
					// decimal separator whatever the system locale.
					PlayerHealing.playerHealAmount = float.Parse(healing.Attributes["PlayerHealAmount"].Value, System.Globalization.CultureInfo.InvariantCulture);
					PlayerHealing.playHealingAnimation = bool.Parse(healing.Attributes["PlayHealingAnimation"].Value);
					PlayerHealing.canPlayerRegenHealth = bool.Parse(healing.Attributes["CanPlayerRegenHealth"].Value);
					// The regeneration setting takes effect as soon as it is read: multiplier 1
					// when allowed and 0 when not.
					Function.Call(Hash.SET_PLAYER_HEALTH_RECHARGE_MULTIPLIER, Game.Player, PlayerHealing.canPlayerRegenHealth ? 1f : 0f);
					PlayerHealing.instantHeal = bool.Parse(healing.Attributes["InstantHeal"].Value);
					PlayerHealing.clearBloodDamageAtFullHealth = bool.Parse(healing.Attributes["ClearBloodDamageAtFullHealth"].Value);
				}
				foreach (XmlNode other in xmlDocument.SelectNodes("//Options/Other"))
				{
					Main.canPedWrithe = bool.Parse(other.Attributes["CanPedWrithe"].Value);
					Main.pedHealthToPlayInjuredOnGroundRagdoll = float.Parse(other.Attributes["PedHealthToPlayInjuredRagdoll"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.canPedPlayInjuredPainAudio = bool.Parse(other.Attributes["CanPedPlayInjuredPainAudio"].Value);
					Main.canPlayerBleed = bool.Parse(other.Attributes["CanPlayerBleed"].Value);
				}
				foreach (XmlNode bloodAppearance in xmlDocument.SelectNodes("//Options/BloodAppearance"))
				{
					Main.bloodR = float.Parse(bloodAppearance.Attributes["Red"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.bloodG = float.Parse(bloodAppearance.Attributes["Green"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.bloodB = float.Parse(bloodAppearance.Attributes["Blue"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.bloodOpacity = float.Parse(bloodAppearance.Attributes["Opacity"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.bloodTimeout = float.Parse(bloodAppearance.Attributes["Timeout"].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				foreach (XmlNode bleedOut in xmlDocument.SelectNodes("//Options/BleedOut"))
				{
					Main.bleedoutHealthLossRate = float.Parse(bleedOut.Attributes["HealthLossRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.playerBleedoutHealthLoss = float.Parse(bleedOut.Attributes["PlayerHealthLossRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				foreach (XmlNode vehicles in xmlDocument.SelectNodes("//Options/Vehicles"))
				{
					Main.vehMinSpeedForBleed = float.Parse(vehicles.Attributes["MinimumSpeedForBleed"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.minVehSpeed = float.Parse(vehicles.Attributes["MinimumSpeed"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.maxVehSpeedForSmallDamage = float.Parse(vehicles.Attributes["MaximumSpeedForSmallDamage"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.maxVehSpeedForMediumDamage = float.Parse(vehicles.Attributes["MaximumSpeedForMediumDamage"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.maxVehSpeedForLargeDamage = float.Parse(vehicles.Attributes["MaximumSpeedForLargeDamage"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.vehSmallBleedRate = float.Parse(vehicles.Attributes["SmallDamageBleedRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.vehMediumBleedRate = float.Parse(vehicles.Attributes["MediumDamageBleedRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.vehLargeBleedRate = float.Parse(vehicles.Attributes["LargeDamageBleedRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.vehSmallBloodSizeMin = float.Parse(vehicles.Attributes["SmallDamageMinimumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.vehSmallBloodSizeMax = float.Parse(vehicles.Attributes["SmallDamageMaximumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.vehMediumBloodSizeMin = float.Parse(vehicles.Attributes["MediumDamageMinimumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.vehMediumBloodSizeMax = float.Parse(vehicles.Attributes["MediumDamageMaximumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.vehLargeBloodSizeMin = float.Parse(vehicles.Attributes["LargeDamageMinimumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.vehLargeBloodSizeMax = float.Parse(vehicles.Attributes["LargeDamageMaximumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				foreach (XmlNode fallsNCollisions in xmlDocument.SelectNodes("//Options/FallsNCollisions"))
				{
					Main.pedFNCMinSpeedForBleed = float.Parse(fallsNCollisions.Attributes["MinimumSpeedForBleed"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.minPedFNCSpeed = float.Parse(fallsNCollisions.Attributes["MinimumSpeed"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.maxPedFNCSpeedForSmallDamage = float.Parse(fallsNCollisions.Attributes["MaximumSpeedForSmallDamage"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.maxPedFNCSpeedForMediumDamage = float.Parse(fallsNCollisions.Attributes["MaximumSpeedForMediumDamage"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.maxPedFNCSpeedForLargeDamage = float.Parse(fallsNCollisions.Attributes["MaximumSpeedForLargeDamage"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.pedFNCSmallBleedRate = float.Parse(fallsNCollisions.Attributes["SmallDamageBleedRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.pedFNCMediumBleedRate = float.Parse(fallsNCollisions.Attributes["MediumDamageBleedRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.pedFNCLargeBleedRate = float.Parse(fallsNCollisions.Attributes["LargeDamageBleedRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.pedFNCSmallBloodSizeMin = float.Parse(fallsNCollisions.Attributes["SmallDamageMinimumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.pedFNCSmallBloodSizeMax = float.Parse(fallsNCollisions.Attributes["SmallDamageMaximumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.pedFNCMediumBloodSizeMin = float.Parse(fallsNCollisions.Attributes["MediumDamageMinimumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.pedFNCMediumBloodSizeMax = float.Parse(fallsNCollisions.Attributes["MediumDamageMaximumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.pedFNCLargeBloodSizeMin = float.Parse(fallsNCollisions.Attributes["LargeDamageMinimumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
					Main.pedFNCLargeBloodSizeMax = float.Parse(fallsNCollisions.Attributes["LargeDamageMaximumBloodSize"].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				// Weapon entries are read last into weaponBleed, and each must carry all six
				// numeric attributes.
				foreach (XmlNode weapon in xmlDocument.SelectNodes("//Weapons/Weapon"))
				{
					Utils.WeaponHash wpnHash = (Utils.WeaponHash)0U;
					try
					{
						// The text is tried as a name first, and Enum.Parse also accepts a decimal
						// number; uint.Parse is the second attempt.
						wpnHash = (Utils.WeaponHash)Enum.Parse(typeof(Utils.WeaponHash), weapon.Attributes["Hash"].Value);
					}
					catch
					{
						try
						{
							wpnHash = (Utils.WeaponHash)uint.Parse(weapon.Attributes["Hash"].Value);
						}
						catch
						{
							// When both parses fail, the entry is skipped.
							GTA.UI.Notification.Show(weapon.Attributes["Hash"].Value + " is not a valid weapon or is not currently supported by More Gore. Refer to the ReadMe for a guide on how to possibly add this weapon to the .xml yourself.", false);
							continue;
						}
					}
					double bleedRate = double.Parse(weapon.Attributes["BleedRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
					float bloodSizeMin = float.Parse(weapon.Attributes["BloodSizeMinimum"].Value, System.Globalization.CultureInfo.InvariantCulture);
					float bloodSizeMax = float.Parse(weapon.Attributes["BloodSizeMaximum"].Value, System.Globalization.CultureInfo.InvariantCulture);
					double headshotBleedRate = float.Parse(weapon.Attributes["HeadshotBleedRate"].Value, System.Globalization.CultureInfo.InvariantCulture);
					float headshotBloodSizeMin = float.Parse(weapon.Attributes["HeadshotBloodSizeMinimum"].Value, System.Globalization.CultureInfo.InvariantCulture);
					float headshotBloodSizeMax = float.Parse(weapon.Attributes["HeadshotBloodSizeMaximum"].Value, System.Globalization.CultureInfo.InvariantCulture);
					// Duplicate hashes keep the first entry read, and later ones are parsed but
					// dropped. For example, two Pistol elements with BleedRate 30 and 50 leave the
					// rate at 30.
					if (!weaponBleed.Any(m => m.Item1 == wpnHash))
					{
						// Sizes are stored as two-element arrays, minimum then maximum, which
						// GetBaseBleedSizes and GetHeadshotBleedSizes hand out as they are.
						float[] bloodSizes = new float[]
						{
							bloodSizeMin,
							bloodSizeMax
						};
						float[] headshotBloodSizes = new float[]
						{
							headshotBloodSizeMin,
							headshotBloodSizeMax
						};
						weaponBleed.Add(Tuple.Create<Utils.WeaponHash, double, double, float[], float[]>(wpnHash, bleedRate, headshotBleedRate, bloodSizes, headshotBloodSizes));
					}
				}
				// Reached only after every section has parsed without an exception.
				Main.settingsLoaded = true;
			}
		}

		/// <summary>
		/// The per-weapon bleed table, holding hash, body bleed rate, headshot bleed rate, body
		/// blood sizes and headshot blood sizes. In this class only LoadSettings writes it,
		/// clearing and refilling it; the getters and GetLastWeaponDamagedBy read it in list order.
		/// </summary>
		public static List<Tuple<Utils.WeaponHash, double, double, float[], float[]>> weaponBleed = new List<Tuple<Utils.WeaponHash, double, double, float[], float[]>>();

		/// <summary>
		/// One generator for the scripts' random packs and sizes: instances created back to back
		/// share a time seed and would repeat the same values.
		/// </summary>
		public static Random random = new Random();

		/// <summary>
		/// Weapons the table can hold. LoadSettings converts the file's Hash text into this type,
		/// so a weapon not named here is accepted only as a number. Values keep their numbers when
		/// cast to the library's WeaponHash in GetLastWeaponDamagedBy.
		/// </summary>
		public enum WeaponHash : uint
		{
			Knife = 2578778090U,
			Nightstick = 1737195953U,
			Hammer = 1317494643U,
			Bat = 2508868239U,
			GolfClub = 1141786504U,
			Crowbar = 2227010557U,
			Bottle = 4192643659U,
			SwitchBlade = 3756226112U,
			BattleAxe = 3441901897U,
			PoolCue = 2484171525U,
			Wrench = 419712736U,
			StoneHatchet = 940833800U,
			Pistol = 453432689U,
			PistolMk2 = 3219281620U,
			CombatPistol = 1593441988U,
			APPistol = 584646201U,
			Pistol50 = 2578377531U,
			FlareGun = 1198879012U,
			MarksmanPistol = 3696079510U,
			Revolver = 3249783761U,
			RevolverMk2 = 3415619887U,
			DoubleActionRevolver = 2548703416U,
			UpNAtomizer = 2939590305U,
			CeramicPistol = 727643628U,
			NavyRevolver = 2441047180U,
			PericoPistol = 1470379660U,
			MicroSMG = 324215364U,
			SMG = 736523883U,
			SMGMk2 = 2024373456U,
			AssaultSMG = 4024951519U,
			CombatPDW = 171789620U,
			MiniSMG = 3173288789U,
			AssaultRifle = 3220176749U,
			AssaultrifleMk2 = 961495388U,
			CarbineRifle = 2210333304U,
			CarbineRifleMk2 = 4208062921U,
			AdvancedRifle = 2937143193U,
			CompactRifle = 1649403952U,
			MilitaryRifle = 2636060646U,
			HeavyRifle = 3347935668U,
			MG = 2634544996U,
			CombatMG = 2144741730U,
			CombatMGMk2 = 3686625920U,
			UnholyHellbringer = 1198256469U,
			PumpShotgun = 487013001U,
			PumpShotgunMk2 = 1432025498U,
			SawnOffShotgun = 2017895192U,
			AssaultShotgun = 3800352039U,
			BullpupShotgun = 2640438543U,
			DoubleBarrelShotgun = 4019527611U,
			SweeperShotgun = 317205821U,
			CombatShotgun = 94989220U,
			StunGun = 911657153U,
			StunGunMultiplayer = 1171102963U,
			SniperRifle = 100416529U,
			HeavySniper = 205991906U,
			HeavySniperMk2 = 177293209U,
			GrenadeLauncher = 2726580491U,
			GrenadeLauncherSmoke = 1305664598U,
			CompactGrenadeLauncher = 125959754U,
			CompactEMPLauncher = 3676729658U,
			RPG = 2982836145U,
			Minigun = 1119849093U,
			Widowmaker = 3056410471U,
			Grenade = 2481070269U,
			StickyBomb = 741814745U,
			SmokeGrenade = 4256991824U,
			BZGas = 2694266206U,
			Molotov = 615608432U,
			PipeBomb = 3125143736U,
			FireExtinguisher = 101631238U,
			PetrolCan = 883325847U,
			HazardousJerryCan = 3126027122U,
			FertilizerCan = 406929569U,
			SNSPistol = 3218215474U,
			SNSPistolMk2 = 2285322324U,
			SpecialCarbine = 3231910285U,
			SpecialCarbineMk2 = 2526821735U,
			HeavyPistol = 3523564046U,
			BullpupRifle = 2132975508U,
			BullpupRifleMk2 = 2228681469U,
			HomingLauncher = 1672152130U,
			ProximityMine = 2874559379U,
			Snowball = 126349499U,
			VintagePistol = 137902532U,
			Dagger = 2460120199U,
			Firework = 2138347493U,
			Musket = 2828843422U,
			MarksmanRifle = 3342088282U,
			MarksmanRifleMk2 = 1785463520U,
			HeavyShotgun = 984333226U,
			Gusenberg = 1627465347U,
			Hatchet = 4191993645U,
			Railgun = 1834241177U,
			Unarmed = 2725352035U,
			KnuckleDuster = 3638508604U,
			Machete = 3713923289U,
			MachinePistol = 3675956304U,
			Flashlight = 2343591895U,
			Ball = 600439132U,
			Flare = 1233104067U,
			NightVision = 2803906140U,
			Parachute = 4222310262U,
			ServiceRifle = 3520460075U,
			PrecisionRifle = 1853742572U,
			ExplosiveMinigun = 3688166059U
		}

		/// <summary>
		/// The weapons CreateSettings writes into a new file. Every member also exists in
		/// WeaponHash with the same name and value, so each generated entry parses back by name.
		/// WeaponHash members left out here, such as Snowball or Parachute, can still be added with
		/// AddNewWeaponToXML or by hand.
		/// </summary>
		public enum WeaponHashForXMLCreation : uint
		{
			Knife = 2578778090U,
			Nightstick = 1737195953U,
			Hammer = 1317494643U,
			Bat = 2508868239U,
			GolfClub = 1141786504U,
			Crowbar = 2227010557U,
			Bottle = 4192643659U,
			SwitchBlade = 3756226112U,
			BattleAxe = 3441901897U,
			PoolCue = 2484171525U,
			Wrench = 419712736U,
			StoneHatchet = 940833800U,
			Pistol = 453432689U,
			PistolMk2 = 3219281620U,
			CombatPistol = 1593441988U,
			APPistol = 584646201U,
			Pistol50 = 2578377531U,
			FlareGun = 1198879012U,
			MarksmanPistol = 3696079510U,
			Revolver = 3249783761U,
			RevolverMk2 = 3415619887U,
			DoubleActionRevolver = 2548703416U,
			UpNAtomizer = 2939590305U,
			CeramicPistol = 727643628U,
			NavyRevolver = 2441047180U,
			PericoPistol = 1470379660U,
			MicroSMG = 324215364U,
			SMG = 736523883U,
			SMGMk2 = 2024373456U,
			AssaultSMG = 4024951519U,
			CombatPDW = 171789620U,
			MiniSMG = 3173288789U,
			AssaultRifle = 3220176749U,
			AssaultrifleMk2 = 961495388U,
			CarbineRifle = 2210333304U,
			CarbineRifleMk2 = 4208062921U,
			AdvancedRifle = 2937143193U,
			CompactRifle = 1649403952U,
			MilitaryRifle = 2636060646U,
			HeavyRifle = 3347935668U,
			MG = 2634544996U,
			CombatMG = 2144741730U,
			CombatMGMk2 = 3686625920U,
			UnholyHellbringer = 1198256469U,
			PumpShotgun = 487013001U,
			PumpShotgunMk2 = 1432025498U,
			SawnOffShotgun = 2017895192U,
			AssaultShotgun = 3800352039U,
			BullpupShotgun = 2640438543U,
			DoubleBarrelShotgun = 4019527611U,
			SweeperShotgun = 317205821U,
			CombatShotgun = 94989220U,
			StunGun = 911657153U,
			StunGunMultiplayer = 1171102963U,
			SniperRifle = 100416529U,
			HeavySniper = 205991906U,
			HeavySniperMk2 = 177293209U,
			GrenadeLauncher = 2726580491U,
			CompactGrenadeLauncher = 125959754U,
			RPG = 2982836145U,
			Minigun = 1119849093U,
			Widowmaker = 3056410471U,
			Grenade = 2481070269U,
			StickyBomb = 741814745U,
			Molotov = 615608432U,
			PipeBomb = 3125143736U,
			SNSPistol = 3218215474U,
			SNSPistolMk2 = 2285322324U,
			SpecialCarbine = 3231910285U,
			SpecialCarbineMk2 = 2526821735U,
			HeavyPistol = 3523564046U,
			BullpupRifle = 2132975508U,
			BullpupRifleMk2 = 2228681469U,
			HomingLauncher = 1672152130U,
			ProximityMine = 2874559379U,
			VintagePistol = 137902532U,
			Dagger = 2460120199U,
			Firework = 2138347493U,
			Musket = 2828843422U,
			MarksmanRifle = 3342088282U,
			MarksmanRifleMk2 = 1785463520U,
			HeavyShotgun = 984333226U,
			Gusenberg = 1627465347U,
			Hatchet = 4191993645U,
			Railgun = 1834241177U,
			Unarmed = 2725352035U,
			KnuckleDuster = 3638508604U,
			Machete = 3713923289U,
			MachinePistol = 3675956304U,
			Flashlight = 2343591895U,
			ServiceRifle = 3520460075U,
			PrecisionRifle = 1853742572U
		}

		/// <summary>
		/// Decal kinds for CreateDecal; only each member's int value reaches ADD_DECAL.
		/// </summary>
		public enum DecalTypes
		{
			splatters_blood = 1010,
			splatters_blood_dir = 1015,
			splatters_blood_mist = 1017,
			splatters_mud = 1020,
			splatters_paint = 1030,
			splatters_water = 1040,
			splatters_water_hydrant = 1050,
			splatters_blood2 = 1110,
			weapImpact_metal = 4010,
			weapImpact_concrete = 4020,
			weapImpact_mattress = 4030,
			weapImpact_mud = 4032,
			weapImpact_wood = 4050,
			weapImpact_sand = 4053,
			weapImpact_cardboard = 4040,
			weapImpact_melee_glass = 4100,
			weapImpact_glass_blood = 4102,
			weapImpact_glass_blood2 = 4104,
			weapImpact_shotgun_paper = 4200,
			weapImpact_melee_concrete = 4310,
			weapImpact_melee_wood = 4312,
			weapImpact_melee_metal = 4314,
			burn1 = 4421,
			bang_concrete_bang = 5000,
			bang_bullet_bang2 = 5004,
			bang_glass = 5031,
			solidPool_water = 9000,
			liquidTrail_water = 9050
		}

		/// <summary>
		/// Controller bindings named in the settings file. A member without an explicit value takes
		/// the previous value plus one, so B is 202, RB to RT are 227 to 229, RS is 231, and
		/// DPadDown to DPadRight are 233 to 235. LoadSettings parses these by name and falls back
		/// to A and DPadRight.
		/// </summary>
		public enum ControllerKeybinds
		{
			None = -1,
			A = 201,
			B,
			X = 203,
			Y = 204,
			LB = 226,
			RB,
			LT,
			RT,
			LS = 230,
			RS,
			DPadUp = 232,
			DPadDown,
			DPadLeft,
			DPadRight
		}
	}
}
