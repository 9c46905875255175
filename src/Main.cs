/*
 * Adds gore to every ped in the world on each script tick. It applies the game's blood damage
 * packs after vehicle hits, hard ragdoll impacts and weapon hits, and turns each such hit into a
 * bleeding wound keyed by ped and bone. pedWoundBleedRates holds each wound's accumulated rate,
 * and pedWoundBleedRateTimers holds its stopwatch and the size ranges for its decals. A second
 * pass over the timers drains health, starts injured-on-ground ragdolls and paints blood decals
 * whenever a wound's interval elapses. That pass also queues dead, vanished or healed peds in
 * pedsToRemove, which are dropped from the shared dictionaries only after the pass ends.
 */
using GTA;
using GTA.Native;
using GTA.NaturalMotion;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MoreGore
{
	/// <summary>
	/// Runs as a script; its working state lives in instance fields and in public static
	/// dictionaries, which other classes can also reach.
	/// </summary>
	public class Main : Script
	{
		#region Variables
		/// <summary>
		/// Scratch slot for the out argument of TryGetValue; it holds the bone list of whichever
		/// ped is being handled and means nothing between hits.
		/// </summary>
		private List<int> woundedBones;
		/// <summary>
		/// Peds queued during the bleed pass for removal from all three wound dictionaries; the
		/// queue is emptied at the end of each tick that processes it.
		/// </summary>
		public static List<Ped> pedsToRemove = new List<Ped>();
		/// <summary>
		/// [min, max] decal size range of the latest vehicle-hit tier. A new array is built on
		/// every hit, and arrays compare by reference inside a Tuple key, so each hit's timer key
		/// differs from earlier ones.
		/// </summary>
		private float[] vehBloodSizes;
		/// <summary>
		/// Plays the same role as vehBloodSizes for falls and impacts not caused by a vehicle.
		/// </summary>
		private float[] pedFNCBloodSizes;
		/// <summary>
		/// Per ped, the distinct bone IDs seen on its hits; a ped seen for the first time is stored
		/// with an empty list, and bones are added only on its later hits.
		/// </summary>
		public static Dictionary<Ped, List<int>> pedsWithWoundedBones = new Dictionary<Ped, List<int>>();
		/// <summary>
		/// One stopwatch per wound, keyed by ped, bone, base decal size range (Item3) and headshot
		/// decal size range (Item4); vehicle and impact wounds put the same array in both slots.
		/// </summary>
		public static Dictionary<Tuple<Ped, int, float[], float[]>, Stopwatch> pedWoundBleedRateTimers = new Dictionary<Tuple<Ped, int, float[], float[]>, Stopwatch>();
		/// <summary>
		/// Accumulated bleed rate per ped and bone. Tuple compares these items by value, so a
		/// freshly built key finds an existing entry, and each further hit on that bone adds its
		/// rate.
		/// </summary>
		public static Dictionary<Tuple<Ped, int>, double> pedWoundBleedRates = new Dictionary<Tuple<Ped, int>, double>();
		/// <summary>
		/// Weapons whose hits add a heavy stack of random damage packs, checked with Contains
		/// against the weapon that last damaged the ped.
		/// </summary>
		public static Utils.WeaponHash[] expWeapons = new Utils.WeaponHash[]
		{
			Utils.WeaponHash.Railgun,
			Utils.WeaponHash.RPG,
			Utils.WeaponHash.StickyBomb,
			Utils.WeaponHash.PipeBomb,
			Utils.WeaponHash.HomingLauncher,
			Utils.WeaponHash.GrenadeLauncher,
			Utils.WeaponHash.Grenade,
			Utils.WeaponHash.CompactGrenadeLauncher,
			Utils.WeaponHash.ProximityMine,
			Utils.WeaponHash.ExplosiveMinigun
		};
		/// <summary>
		/// Tuning values read by OnTick. Blood colour and opacity are on a 0 to 255 scale, since
		/// the decal call divides each by 255. Apart from vehBleedRate and pedFNCBleedRate, which
		/// each hit overwrites, this class never assigns these fields.
		/// </summary>
		public static float bloodR;
		public static float bloodG;
		public static float bloodB;
		public static float bloodOpacity;
		/// <summary>
		/// Passed straight to Utils.CreateDecal as its last argument.
		/// </summary>
		public static float bloodTimeout;
		public static float vehSmallBleedRate;
		public static float vehMediumBleedRate;
		public static float vehLargeBleedRate;
		public static float vehSmallBloodSizeMin;
		public static float vehSmallBloodSizeMax;
		public static float vehMediumBloodSizeMin;
		public static float vehMediumBloodSizeMax;
		public static float vehLargeBloodSizeMin;
		public static float vehLargeBloodSizeMax;
		public static float vehMinSpeedForBleed;
		/// <summary>
		/// Set together with vehBloodSizes by the tier of the current hit and read right after it,
		/// so its value carries no meaning from one ped to the next.
		/// </summary>
		public static float vehBleedRate;
		public static float vehBloodSizeMin;
		public static float vehBloodSizeMax;
		/// <summary>
		/// A vehicle hit counts only at minVehSpeed or above. Each max value is the inclusive upper
		/// bound of its tier, and anything above maxVehSpeedForLargeDamage falls into the combined
		/// tier.
		/// </summary>
		public static float minVehSpeed;
		public static float maxVehSpeedForSmallDamage;
		public static float maxVehSpeedForMediumDamage;
		public static float maxVehSpeedForLargeDamage;
		public static float pedFNCSmallBloodSizeMin;
		public static float pedFNCSmallBloodSizeMax;
		public static float pedFNCMediumBloodSizeMin;
		public static float pedFNCMediumBloodSizeMax;
		public static float pedFNCLargeBloodSizeMin;
		public static float pedFNCLargeBloodSizeMax;
		public static float pedFNCSmallBleedRate;
		public static float pedFNCMediumBleedRate;
		public static float pedFNCLargeBleedRate;
		public static float pedFNCMinSpeedForBleed;
		public static float pedFNCBleedRate;
		public static float pedFNCBloodSizeMin;
		public static float pedFNCBloodSizeMax;
		public static float minPedFNCSpeed;
		public static float maxPedFNCSpeedForSmallDamage;
		public static float maxPedFNCSpeedForMediumDamage;
		public static float maxPedFNCSpeedForLargeDamage;
		/// <summary>
		/// On each bleed interval an NPC loses rate / (1000 / this value) health, so 0 turns the
		/// loss off; playerBleedoutHealthLoss plays the same role for the player.
		/// </summary>
		public static float bleedoutHealthLossRate;
		public static float playerBleedoutHealthLoss;
		/// <summary>
		/// When writhing is off, NPCs start the injured-on-ground ragdoll once HealthFloat is at or
		/// below this value plus 100.
		/// </summary>
		public static float pedHealthToPlayInjuredOnGroundRagdoll;
		public static float bleedParticleFXScale;
		/// <summary>
		/// OnTick only calls Utils.LoadSettings until this is true; this class never sets it.
		/// </summary>
		public static bool settingsLoaded;
		/// <summary>
		/// Copied onto every ped each tick; when true, it also stops the injured-on-ground ragdoll
		/// from being started.
		/// </summary>
		public static bool canPedWrithe;
		public static bool canPedPlayInjuredPainAudio;
		/// <summary>
		/// When false, hits on the player still apply damage packs but never create a wound.
		/// </summary>
		public static bool canPlayerBleed;
		public static bool useBleedingParticleFX;
		#endregion

		public Main()
		{
			// All work happens in OnTick, so nothing runs until the script host raises Tick.
			Tick += OnTick;
		}

		/// <summary>
		/// Pack names for the lightest tier. Each use picks one with Random.Next(0, Length), whose
		/// exclusive upper bound keeps the index in range.
		/// </summary>
		private string[] smallDamage = new string[]
		{
			"TD_MELEE_FRONT",
			"Splashback_Face_0",
			"Splashback_Face_1",
			"Splashback_Torso_0",
			"Splashback_Torso_1",
			"SCR_DogAttack",
			"Car_Crash_Light",
			"Fall_Low",
			"SCR_Finale_Michael_Face",
			"SCR_Franklin_finb",
			"SCR_Franklin_finb2",
			"SCR_TracySplash",
			"Skin_Melee_0",
			"HOSPITAL_3",
			"HOSPITAL_4",
			"HOSPITAL_5",
			"HOSPITAL_6",
			"HOSPITAL_7",
			"HOSPITAL_8",
			"HOSPITAL_9",
			"SCR_TrevorTreeBang",
			"SCR_Dumpster"
		};

		/// <summary>
		/// Mid-tier pack names, also mixed into the top tier and into explosive hits.
		/// </summary>
		private string[] mediumDamage = new string[]
		{
			"SCR_Torture",
			"Useful_Bits",
			"Car_Crash_Heavy",
			"HitByVehicle",
			"RunOverByVehicle",
			"TD_melee_face_l",
			"MTD_melee_face_r",
			"MTD_melee_face_jaw",
			"SCR_Finale_Michael"
		};

		/// <summary>
		/// Heaviest pack names; the top speed tier and explosive hits apply one of these alongside
		/// lighter packs.
		/// </summary>
		private string[] largeDamage = new string[]
		{
			"BigHitByVehicle",
			"Explosion_Med",
			"SCR_TracySplash",
			"Explosion_Large",
			"Fall",
			"BigRunOverByVehicle",
			"SCR_Shark"
		};

		/// <summary>
		/// Works in three stages: per-ped hit detection that creates or strengthens wounds, a bleed
		/// pass over every timed wound, then removal of queued peds. Removal must come last,
		/// because changing pedWoundBleedRateTimers while it is being enumerated would throw.
		/// </summary>
		private void OnTick(object sender, EventArgs e)
		{
			// Nothing else runs until settings are loaded, so no threshold is read at its default
			// of zero.
			if (!settingsLoaded)
			{
				Utils.LoadSettings();
			}
			else
			{
				// Every ped is visited each tick and passed through up to three detectors in
				// order: vehicle, fall or impact, then weapon.
				foreach (Ped ped in World.GetAllPeds())
				{
					ped.CanWrithe = canPedWrithe;

					// Vehicle and impact detection apply only on foot; the weapon detector below
					// also runs for peds in vehicles.
					if (!ped.IsInVehicle() && !ped.IsInTrain)
					{
						if (Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_VEHICLE, ped))
						{
							// The closest vehicle within 5 units is taken as the one that hit the
							// ped; if none is that near, the vehicle hit is ignored.
							if (World.GetClosestVehicle(ped.Position, 5f) != null)
							{
								Vehicle vehicle = World.GetClosestVehicle(ped.Position, 5f);

								// Only a ragdolling ped hit at minVehSpeed or faster counts.
								// Example with small, medium and large maxima of 10, 20 and 30:
								// speed 8 gives two small packs, 15 one medium, 25 one large, and
								// 35 falls through to all three plus Fall.
								if (ped.IsRagdoll && vehicle.Speed >= minVehSpeed)
								{
									if (vehicle.Speed <= maxVehSpeedForSmallDamage)
									{
										// Two separate draws, so the same small pack can be
										// applied twice.
										Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, smallDamage[Utils.random.Next(0, smallDamage.Length)], 0, 1);
										Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, smallDamage[Utils.random.Next(0, smallDamage.Length)], 0, 1);
										vehBloodSizes = new float[] { vehSmallBloodSizeMin, vehSmallBloodSizeMax };
										vehBleedRate = vehSmallBleedRate;
									}
									else if (vehicle.Speed <= maxVehSpeedForMediumDamage && vehicle.Speed > maxVehSpeedForSmallDamage)
									{
										Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, mediumDamage[Utils.random.Next(0, mediumDamage.Length)], 0, 1);
										vehBloodSizes = new float[] { vehMediumBloodSizeMin, vehMediumBloodSizeMax };
										vehBleedRate = vehMediumBleedRate;
									}
									else if (vehicle.Speed <= maxVehSpeedForLargeDamage && vehicle.Speed > maxVehSpeedForMediumDamage)
									{
										Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, largeDamage[Utils.random.Next(0, largeDamage.Length)], 0, 1);
										vehBloodSizes = new float[] { vehLargeBloodSizeMin, vehLargeBloodSizeMax };
										vehBleedRate = vehLargeBleedRate;
									}
									else
									{
										// Above maxVehSpeedForLargeDamage: one pack from each list
										// plus Fall, reusing the large size range and bleed rate.
										Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, smallDamage[Utils.random.Next(0, smallDamage.Length)], 0, 1);
										Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, mediumDamage[Utils.random.Next(0, mediumDamage.Length)], 0, 1);
										Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, largeDamage[Utils.random.Next(0, largeDamage.Length)], 0, 1);
										Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, "Fall", 0, 1);
										vehBloodSizes = new float[] { vehLargeBloodSizeMin, vehLargeBloodSizeMax };
										vehBleedRate = vehLargeBleedRate;
									}

									// Packs are applied regardless, but a wound is made only when
									// the tier's rate is positive and the vehicle was going at
									// least vehMinSpeedForBleed.
									if (vehBleedRate > 0 && vehicle.Speed >= vehMinSpeedForBleed)
									{
										if (!ped.IsPlayer)
										{
											if (!pedsWithWoundedBones.TryGetValue(ped, out woundedBones))
											{
												woundedBones = new List<int>();
												pedsWithWoundedBones.Add(ped, woundedBones);
											}
											else
											{
												if (!woundedBones.Contains(ped.GetLastDamagedBone()))
												{
													woundedBones.Add(ped.GetLastDamagedBone());
												}
											}

											// A new ped-and-bone pair gets its rate and a started
											// stopwatch. An existing pair only has its rate
											// raised, so its stopwatch keeps running and the next
											// bleed comes sooner.
											if (!pedWoundBleedRates.ContainsKey(Tuple.Create(ped, ped.GetLastDamagedBone())))
											{
												if (vehBleedRate > 0)
												{
													pedWoundBleedRates.Add(Tuple.Create(ped, ped.GetLastDamagedBone()), vehBleedRate);
													// The key holds vehBloodSizes twice, so this wound
													// uses the same size range whether the bleed pass
													// treats its bone as head or body.
													if (!pedWoundBleedRateTimers.ContainsKey(Tuple.Create(ped, ped.GetLastDamagedBone(), vehBloodSizes, vehBloodSizes)))
													{
														pedWoundBleedRateTimers.Add(Tuple.Create(ped, ped.GetLastDamagedBone(), vehBloodSizes, vehBloodSizes), new Stopwatch());
													}
													pedWoundBleedRateTimers[Tuple.Create(ped, ped.GetLastDamagedBone(), vehBloodSizes, vehBloodSizes)].Start();
												}
											}
											else
											{
												if (vehBleedRate > 0)
												{
													pedWoundBleedRates[Tuple.Create(ped, ped.GetLastDamagedBone())] += vehBleedRate;
												}
											}
										}
										else
										{
											// For the player the same steps run on
											// Game.Player.Character, and only when canPlayerBleed
											// is set.
											if (canPlayerBleed)
											{
												if (!pedsWithWoundedBones.TryGetValue(Game.Player.Character, out woundedBones))
												{
													woundedBones = new List<int>();
													pedsWithWoundedBones.Add(Game.Player.Character, woundedBones);
												}
												else
												{
													if (!woundedBones.Contains(Game.Player.Character.GetLastDamagedBone()))
													{
														woundedBones.Add(Game.Player.Character.GetLastDamagedBone());
													}
												}

												if (!pedWoundBleedRates.ContainsKey(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone())))
												{
													if (vehBleedRate > 0)
													{
														pedWoundBleedRates.Add(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone()), vehBleedRate);
														if (!pedWoundBleedRateTimers.ContainsKey(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), vehBloodSizes, vehBloodSizes)))
														{
															pedWoundBleedRateTimers.Add(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), vehBloodSizes, vehBloodSizes), new Stopwatch());
														}
														pedWoundBleedRateTimers[Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), vehBloodSizes, vehBloodSizes)].Start();
													}
												}
												else
												{
													if (vehBleedRate > 0)
													{
														pedWoundBleedRates[Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone())] += vehBleedRate;
													}
												}
											}
										}

										// Hands control back to the game, then clears the ped's
										// last weapon damage and last damaged bone so that this
										// hit is not counted again on the next tick.
										Script.Yield();
										ped.ClearLastWeaponDamage();
										ped.Bones.ClearLastDamaged();
									}
								}
							}
						}

						// Falls and impacts not caused by a vehicle: the ped must be ragdolling,
						// moving faster than minPedFNCSpeed, touching something, and damaged on a
						// bone since the last one was cleared, so an impact counts once however many
						// ticks the ragdoll lasts. The tiers use the ped's own speed, with the same
						// rules as the vehicle tiers.
						if (ped.IsRagdoll && ped.Speed > minPedFNCSpeed && ped.HasCollided && Function.Call<bool>(Hash.GET_PED_LAST_DAMAGE_BONE, ped, new OutputArgument()))
						{
							// Same tier layout as for vehicles, but measured on the ped's own
							// Speed against the FNC thresholds.
							if (ped.Speed <= maxPedFNCSpeedForSmallDamage)
							{
								Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, smallDamage[Utils.random.Next(0, smallDamage.Length)], 0, 1);
								Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, smallDamage[Utils.random.Next(0, smallDamage.Length)], 0, 1);
								pedFNCBloodSizes = new float[] { pedFNCSmallBloodSizeMin, pedFNCSmallBloodSizeMax };
								pedFNCBleedRate = pedFNCSmallBleedRate;
							}
							else if (ped.Speed <= maxPedFNCSpeedForMediumDamage && ped.Speed > maxPedFNCSpeedForSmallDamage)
							{
								Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, mediumDamage[Utils.random.Next(0, mediumDamage.Length)], 0, 1);
								pedFNCBloodSizes = new float[] { pedFNCMediumBloodSizeMin, pedFNCMediumBloodSizeMax };
								pedFNCBleedRate = pedFNCMediumBleedRate;
							}
							else if(ped.Speed <= maxPedFNCSpeedForLargeDamage && ped.Speed > maxPedFNCSpeedForMediumDamage)
							{
								Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, largeDamage[Utils.random.Next(0, largeDamage.Length)], 0, 1);
								pedFNCBloodSizes = new float[] { pedFNCLargeBloodSizeMin, pedFNCLargeBloodSizeMax};
								pedFNCBleedRate = pedFNCLargeBleedRate;
							}
							else
							{
								// Faster than the large maximum: one pack from each list plus
								// Fall, with the large size range and rate.
								Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, smallDamage[Utils.random.Next(0, smallDamage.Length)], 0, 1);
								Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, mediumDamage[Utils.random.Next(0, mediumDamage.Length)], 0, 1);
								Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, largeDamage[Utils.random.Next(0, largeDamage.Length)], 0, 1);
								Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, "Fall", 0, 1);

								pedFNCBloodSizes = new float[] { pedFNCLargeBloodSizeMin, pedFNCLargeBloodSizeMax };
								pedFNCBleedRate = pedFNCLargeBleedRate;
							}

							// The ped's own speed must reach pedFNCMinSpeedForBleed before a wound
							// is made.
							if (pedFNCBleedRate > 0 && ped.Speed >= pedFNCMinSpeedForBleed)
							{
								if (!ped.IsPlayer)
								{
									if (!pedsWithWoundedBones.TryGetValue(ped, out woundedBones))
									{
										woundedBones = new List<int>();
										pedsWithWoundedBones.Add(ped, woundedBones);
									}
									else
									{
										if (!woundedBones.Contains(ped.GetLastDamagedBone()))
										{
											woundedBones.Add(ped.GetLastDamagedBone());
										}
									}

									if (!pedWoundBleedRates.ContainsKey(Tuple.Create(ped, ped.GetLastDamagedBone())))
									{
										if (pedFNCBleedRate > 0)
										{
											pedWoundBleedRates.Add(Tuple.Create(ped, ped.GetLastDamagedBone()), pedFNCBleedRate);
											if (!pedWoundBleedRateTimers.ContainsKey(Tuple.Create(ped, ped.GetLastDamagedBone(), pedFNCBloodSizes, pedFNCBloodSizes)))
											{
												pedWoundBleedRateTimers.Add(Tuple.Create(ped, ped.GetLastDamagedBone(), pedFNCBloodSizes, pedFNCBloodSizes), new Stopwatch());
											}
											pedWoundBleedRateTimers[Tuple.Create(ped, ped.GetLastDamagedBone(), pedFNCBloodSizes, pedFNCBloodSizes)].Start();
										}
									}
									else
									{
										if (pedFNCBleedRate > 0)
										{
											pedWoundBleedRates[Tuple.Create(ped, ped.GetLastDamagedBone())] += pedFNCBleedRate;
										}
									}
								}
								else
								{
									if (canPlayerBleed)
									{
										if (!pedsWithWoundedBones.TryGetValue(Game.Player.Character, out woundedBones))
										{
											woundedBones = new List<int>();
											pedsWithWoundedBones.Add(Game.Player.Character, woundedBones);
										}
										else
										{
											if (!woundedBones.Contains(Game.Player.Character.GetLastDamagedBone()))
											{
												woundedBones.Add(Game.Player.Character.GetLastDamagedBone());
											}
										}

										if (!pedWoundBleedRates.ContainsKey(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone())))
										{
											if (pedFNCBleedRate > 0)
											{
												pedWoundBleedRates.Add(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone()), pedFNCBleedRate);
												if (!pedWoundBleedRateTimers.ContainsKey(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), pedFNCBloodSizes, pedFNCBloodSizes)))
												{
													pedWoundBleedRateTimers.Add(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), pedFNCBloodSizes, pedFNCBloodSizes), new Stopwatch());
												}
												pedWoundBleedRateTimers[Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), pedFNCBloodSizes, pedFNCBloodSizes)].Start();
											}
										}
										else
										{
											if (pedFNCBleedRate > 0)
											{
												pedWoundBleedRates[Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone())] += pedFNCBleedRate;
											}
										}
									}
								}

								Script.Yield();
								ped.ClearLastWeaponDamage();
								ped.Bones.ClearLastDamaged();
							}
						}
					}

					// Runs for every ped, including those in vehicles, whenever the game reports
					// weapon damage since the last clear.
					if (ped.HasBeenDamagedByAnyWeapon())
					{
						// Explosive weapons add three small, two medium and one large random pack
						// plus Explosion_Large, on top of the wound logic below.
						if (expWeapons.Contains(ped.GetLastWeaponDamagedBy()))
						{
							Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, smallDamage[Utils.random.Next(0, smallDamage.Length)], 0, 1);
							Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, smallDamage[Utils.random.Next(0, smallDamage.Length)], 0, 1);
							Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, smallDamage[Utils.random.Next(0, smallDamage.Length)], 0, 1);
							Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, mediumDamage[Utils.random.Next(0, mediumDamage.Length)], 0, 1);
							Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, mediumDamage[Utils.random.Next(0, mediumDamage.Length)], 0, 1);
							Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, largeDamage[Utils.random.Next(0, largeDamage.Length)], 0, 1);
							Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, "Explosion_Large", 0, 1);
						}

						// Weapon wounds take their rate and size ranges from the weapon that last
						// damaged the ped, through the Utils.WeaponHash extension methods.
						if (!ped.IsPlayer)
						{
							if (!pedsWithWoundedBones.TryGetValue(ped, out woundedBones))
							{
								woundedBones = new List<int>();
								pedsWithWoundedBones.Add(ped, woundedBones);
							}
							else
							{
								if (!woundedBones.Contains(ped.GetLastDamagedBone()))
								{
									woundedBones.Add(ped.GetLastDamagedBone());
								}
							}

							if (!pedWoundBleedRates.ContainsKey(Tuple.Create(ped, ped.GetLastDamagedBone())))
							{
								// These three bone IDs get the headshot treatment: the headshot
								// bleed rate here, and the Item4 size range when decals are drawn.
								if (ped.GetLastDamagedBone() == 31086 || ped.GetLastDamagedBone() == 39317 || ped.GetLastDamagedBone() == 24532)
								{
									if (ped.GetLastWeaponDamagedBy().GetWeaponHeadshotBleedRate() > 0)
									{
										// Unarmed and melee headshots get extra face packs, but
										// only when the wound is new and the weapon's headshot
										// rate is positive.
										if (ped.GetLastWeaponDamagedBy().GetWeaponsGroup() == (WeaponGroup.Unarmed))
										{
											Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, "TD_MELEE_FRONT", 0, 1);
										}
										if (ped.GetLastWeaponDamagedBy().GetWeaponsGroup() == (WeaponGroup.Melee))
										{
											Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, "TD_MELEE_FRONT", 0, 1);
											Function.Call(Hash.APPLY_PED_DAMAGE_PACK, ped, "Splashback_Face_0", 0, 1);
										}
										pedWoundBleedRates.Add(Tuple.Create(ped, ped.GetLastDamagedBone()), ped.GetLastWeaponDamagedBy().GetWeaponHeadshotBleedRate());
										// Unlike vehicle wounds, this key keeps the weapon's
										// separate base and headshot size ranges, so the bleed
										// pass can pick one by bone.
										if (!pedWoundBleedRateTimers.ContainsKey(Tuple.Create(ped, ped.GetLastDamagedBone(), ped.GetLastWeaponDamagedBy().GetBaseBleedSizes(), ped.GetLastWeaponDamagedBy().GetHeadshotBleedSizes())))
										{
											pedWoundBleedRateTimers.Add(Tuple.Create(ped, ped.GetLastDamagedBone(), ped.GetLastWeaponDamagedBy().GetBaseBleedSizes(), ped.GetLastWeaponDamagedBy().GetHeadshotBleedSizes()), new Stopwatch());
										}
										pedWoundBleedRateTimers[Tuple.Create(ped, ped.GetLastDamagedBone(), ped.GetLastWeaponDamagedBy().GetBaseBleedSizes(), ped.GetLastWeaponDamagedBy().GetHeadshotBleedSizes())].Start();
									}
								}
								else
								{
									// Any other bone uses the weapon's base bleed rate; a weapon
									// whose base rate is 0 leaves no wound.
									if (ped.GetLastWeaponDamagedBy().GetWeaponBaseBleedRate() > 0)
									{
										pedWoundBleedRates.Add(Tuple.Create(ped, ped.GetLastDamagedBone()), ped.GetLastWeaponDamagedBy().GetWeaponBaseBleedRate());
										if (!pedWoundBleedRateTimers.ContainsKey(Tuple.Create(ped, ped.GetLastDamagedBone(), ped.GetLastWeaponDamagedBy().GetBaseBleedSizes(), ped.GetLastWeaponDamagedBy().GetHeadshotBleedSizes())))
										{
											pedWoundBleedRateTimers.Add(Tuple.Create(ped, ped.GetLastDamagedBone(), ped.GetLastWeaponDamagedBy().GetBaseBleedSizes(), ped.GetLastWeaponDamagedBy().GetHeadshotBleedSizes()), new Stopwatch());
										}
										pedWoundBleedRateTimers[Tuple.Create(ped, ped.GetLastDamagedBone(), ped.GetLastWeaponDamagedBy().GetBaseBleedSizes(), ped.GetLastWeaponDamagedBy().GetHeadshotBleedSizes())].Start();
									}
								}
							}
							else
							{
								// Repeat hit on a known bone: the matching rate is added and no
								// new stopwatch is made.
								if (ped.GetLastDamagedBone() == 31086 || ped.GetLastDamagedBone() == 39317 || ped.GetLastDamagedBone() == 24532)
								{
									if (ped.GetLastWeaponDamagedBy().GetWeaponHeadshotBleedRate() > 0)
									{
										pedWoundBleedRates[Tuple.Create(ped, ped.GetLastDamagedBone())] += ped.GetLastWeaponDamagedBy().GetWeaponHeadshotBleedRate();
									}
								}
								else
								{
									if (ped.GetLastWeaponDamagedBy().GetWeaponBaseBleedRate() > 0)
									{
										pedWoundBleedRates[Tuple.Create(ped, ped.GetLastDamagedBone())] += ped.GetLastWeaponDamagedBy().GetWeaponBaseBleedRate();
									}
								}
							}
						}
						else
						{
							// Mirrors the NPC weapon path for Game.Player.Character when
							// canPlayerBleed is set; if it is not set, the damage is still cleared
							// below.
							if (canPlayerBleed)
							{
								if (!pedsWithWoundedBones.TryGetValue(Game.Player.Character, out woundedBones))
								{
									woundedBones = new List<int>();
									pedsWithWoundedBones.Add(Game.Player.Character, woundedBones);
								}
								else
								{
									if (!woundedBones.Contains(Game.Player.Character.GetLastDamagedBone()))
									{
										woundedBones.Add(Game.Player.Character.GetLastDamagedBone());
									}
								}

								if (!pedWoundBleedRates.ContainsKey(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone())))
								{
									if (Game.Player.Character.GetLastDamagedBone() == 31086 || Game.Player.Character.GetLastDamagedBone() == 39317 || Game.Player.Character.GetLastDamagedBone() == 24532)
									{
										if (Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponHeadshotBleedRate() > 0)
										{
											if (Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponsGroup() == (WeaponGroup.Unarmed))
											{
												Function.Call(Hash.APPLY_PED_DAMAGE_PACK, Game.Player.Character, "TD_MELEE_FRONT", 0, 1);
											}
											if (Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponsGroup() == (WeaponGroup.Melee))
											{
												Function.Call(Hash.APPLY_PED_DAMAGE_PACK, Game.Player.Character, "TD_MELEE_FRONT", 0, 1);
												Function.Call(Hash.APPLY_PED_DAMAGE_PACK, Game.Player.Character, "Splashback_Face_0", 0, 1);
											}
											pedWoundBleedRates.Add(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone()), Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponHeadshotBleedRate());
											if (!pedWoundBleedRateTimers.ContainsKey(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), Game.Player.Character.GetLastWeaponDamagedBy().GetBaseBleedSizes(), Game.Player.Character.GetLastWeaponDamagedBy().GetHeadshotBleedSizes())))
											{
												pedWoundBleedRateTimers.Add(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), Game.Player.Character.GetLastWeaponDamagedBy().GetBaseBleedSizes(), Game.Player.Character.GetLastWeaponDamagedBy().GetHeadshotBleedSizes()), new Stopwatch());
											}
											pedWoundBleedRateTimers[Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), Game.Player.Character.GetLastWeaponDamagedBy().GetBaseBleedSizes(), Game.Player.Character.GetLastWeaponDamagedBy().GetHeadshotBleedSizes())].Start();
										}
									}
									else
									{
										if (Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponBaseBleedRate() > 0)
										{
											pedWoundBleedRates.Add(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone()), Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponBaseBleedRate());
											if (!pedWoundBleedRateTimers.ContainsKey(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), Game.Player.Character.GetLastWeaponDamagedBy().GetBaseBleedSizes(), Game.Player.Character.GetLastWeaponDamagedBy().GetHeadshotBleedSizes())))
											{
												pedWoundBleedRateTimers.Add(Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), Game.Player.Character.GetLastWeaponDamagedBy().GetBaseBleedSizes(), Game.Player.Character.GetLastWeaponDamagedBy().GetHeadshotBleedSizes()), new Stopwatch());
											}
											pedWoundBleedRateTimers[Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone(), Game.Player.Character.GetLastWeaponDamagedBy().GetBaseBleedSizes(), Game.Player.Character.GetLastWeaponDamagedBy().GetHeadshotBleedSizes())].Start();
										}
									}
								}
								else
								{
									if (Game.Player.Character.GetLastDamagedBone() == 31086 || Game.Player.Character.GetLastDamagedBone() == 39317 || Game.Player.Character.GetLastDamagedBone() == 24532)
									{
										if (Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponHeadshotBleedRate() > 0)
										{
											pedWoundBleedRates[Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone())] += Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponHeadshotBleedRate();
										}
									}
									else
									{
										if (Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponBaseBleedRate() > 0)
										{
											pedWoundBleedRates[Tuple.Create(Game.Player.Character, Game.Player.Character.GetLastDamagedBone())] += Game.Player.Character.GetLastWeaponDamagedBy().GetWeaponBaseBleedRate();
										}
									}
								}
							}
						}
						// Cleared for every weapon-damaged ped, player included, even when no
						// wound was made.
						Script.Yield();
						ped.ClearLastWeaponDamage();
						ped.Bones.ClearLastDamaged();
					}
				}
				if (pedWoundBleedRateTimers.Count > 0)
				{
					foreach (var woundedPedAndBone in pedWoundBleedRateTimers.Keys)
					{
						// A wound bleeds once every 2.5 / rate seconds. Example: rate 1 bleeds
						// every 2.5 seconds, and after a second hit of rate 1 on that bone the
						// rate is 2 and the interval drops to 1.25 seconds. The rate is looked up
						// by ped and bone only, so timers sharing both use the same summed rate.
						if (pedWoundBleedRateTimers[woundedPedAndBone].Elapsed.TotalSeconds >= 2.5f / pedWoundBleedRates[Tuple.Create(woundedPedAndBone.Item1, woundedPedAndBone.Item2)])
						{
							if (woundedPedAndBone.Item1.IsPlayer)
							{
								// Health drains only while below MaxHealth; a ped back at full
								// health is queued for removal further down.
								if(playerBleedoutHealthLoss > 0 && woundedPedAndBone.Item1.Health < woundedPedAndBone.Item1.MaxHealth)
								{
									// Example: rate 2 and playerBleedoutHealthLoss 50 give 1000 /
									// 50 = 20, so the player loses 2 / 20 = 0.1 health per
									// interval.
									woundedPedAndBone.Item1.HealthFloat -= ((float)pedWoundBleedRates[Tuple.Create(woundedPedAndBone.Item1, woundedPedAndBone.Item2)] / (1000 / playerBleedoutHealthLoss));
								}
							}
							else
							{
								if (bleedoutHealthLossRate > 0 && woundedPedAndBone.Item1.Health < woundedPedAndBone.Item1.MaxHealth)
								{
									// StrongRollForce is set before Start, so the Euphoria
									// behaviour begins with it.
									if (woundedPedAndBone.Item1.HealthFloat <= pedHealthToPlayInjuredOnGroundRagdoll + 100 && !canPedWrithe)
									{
										woundedPedAndBone.Item1.Euphoria.InjuredOnGround.StrongRollForce = true;
										if (woundedPedAndBone.Item1 != null && !woundedPedAndBone.Item1.IsDead)
										{
											// Start(-1) and, if enabled, the pain audio are issued
											// again on every interval while the ped stays under
											// the threshold.
											woundedPedAndBone.Item1.Euphoria.InjuredOnGround.Start(-1);
											if (canPedPlayInjuredPainAudio)
											{
												Function.Call(Hash.PLAY_PAIN, woundedPedAndBone.Item1, 27, 0, 0);
											}
										}
									}
									// Same formula as for the player, with bleedoutHealthLossRate
									// in the divisor.
									woundedPedAndBone.Item1.HealthFloat -= ((float)pedWoundBleedRates[Tuple.Create(woundedPedAndBone.Item1, woundedPedAndBone.Item2)] / (1000 / bleedoutHealthLossRate));
								}
							}
							// Blood decals are placed only under peds that are not in a vehicle.
							if (!woundedPedAndBone.Item1.IsInVehicle())
							{
								// Headshot bones draw width and height from Item4 and other bones
								// from Item3. Each is drawn separately, so a splat need not be
								// square, and each colour channel is divided by 255 to give 0 to
								// 1.
								if (woundedPedAndBone.Item2 == 31086 || woundedPedAndBone.Item2 == 39317 || woundedPedAndBone.Item2 == 24532)
								{
									Utils.CreateDecal(Utils.GetGroundPositionForBlood(woundedPedAndBone.Item1, woundedPedAndBone.Item2), Utils.DecalTypes.splatters_blood2, Utils.NextFloat(woundedPedAndBone.Item4[0], woundedPedAndBone.Item4[1]), Utils.NextFloat(woundedPedAndBone.Item4[0], woundedPedAndBone.Item4[1]), bloodR / 255f, bloodG / 255f, bloodB / 255f, bloodOpacity / 255f, bloodTimeout);
								}
								else
								{
									Utils.CreateDecal(Utils.GetGroundPositionForBlood(woundedPedAndBone.Item1, woundedPedAndBone.Item2), Utils.DecalTypes.splatters_blood2, Utils.NextFloat(woundedPedAndBone.Item3[0], woundedPedAndBone.Item3[1]), Utils.NextFloat(woundedPedAndBone.Item3[0], woundedPedAndBone.Item3[1]), bloodR / 255f, bloodG / 255f, bloodB / 255f, bloodOpacity / 255f, bloodTimeout);
								}
							}
							// Restarted only after a bleed fires, so each interval is measured
							// from the last bleed rather than from the hit.
							pedWoundBleedRateTimers[woundedPedAndBone].Restart();
						}

						// Dead peds are silenced here; they leave tracking through the stopped
						// check below.
						if (woundedPedAndBone.Item1.IsDead)
						{
							Function.Call(Hash.STOP_CURRENT_PLAYING_SPEECH, woundedPedAndBone.Item1);
						}
						else
						{
							// A living ped back at full health is queued for removal.
							if (woundedPedAndBone.Item1.Health >= woundedPedAndBone.Item1.MaxHealth)
							{
								if (pedWoundBleedRateTimers.Any(m => m.Key.Item1 == woundedPedAndBone.Item1))
								{
									if (!pedsToRemove.Contains(woundedPedAndBone.Item1))
									{
										pedsToRemove.Add(woundedPedAndBone.Item1);
									}
								}
							}
						}

						// A dead or vanished ped is queued only once it has stopped moving.
						if (woundedPedAndBone.Item1.IsStopped)
						{
							if (woundedPedAndBone.Item1.IsDead || !woundedPedAndBone.Item1.Exists())
							{
								woundedPedAndBone.Item1.Bones.ClearLastDamaged();
								if (!pedsToRemove.Contains(woundedPedAndBone.Item1))
								{
									pedsToRemove.Add(woundedPedAndBone.Item1);
								}
							}
						}
					}
				}
				// Runs after the bleed pass, once enumeration of pedWoundBleedRateTimers is over.
				if (pedsToRemove.Count > 0)
				{
					foreach (var p in pedsToRemove)
					{
						pedsWithWoundedBones.Remove(p);
						// Each queued ped loses only the first matching timer entry and the first
						// matching rate entry on each tick; entries for its other wounds stay
						// until the ped is queued again on a later tick.
						var matchingWoundedPedAndBone = pedWoundBleedRateTimers.FirstOrDefault(i => i.Key.Item1 == p);
						if (matchingWoundedPedAndBone.Key.Item1 != null)
						{
							pedWoundBleedRateTimers.Remove(matchingWoundedPedAndBone.Key);
						}
						var matchingRate = pedWoundBleedRates.FirstOrDefault(i => i.Key.Item1 == p);
						if (matchingRate.Key.Item1 != null)
						{
							pedWoundBleedRates.Remove(matchingRate.Key);
						}
					}
					// Emptied so that the next tick starts with a fresh queue.
					pedsToRemove.Clear();
				}
			}
		}
	}
}
