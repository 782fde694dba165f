/*
 * Rooms are stored on closed polylines in the open AutoCAD drawing, and this class reads and
 * writes them. Each room's identity and settings sit in the polyline's XData; results, window
 * references and grid data sit in Xrecords in its extension dictionary. Reads scan polylines
 * through the base class's GetPolylinesExtDictionary, which yields polyline and dictionary pairs,
 * and hand each pair to Wrapper, a WrapRoom that builds the Room. Writes go back through
 * Wrapper.Write or Wrapper.WriteResults and then SetExtensionDictionary. Methods that take an
 * IConnectionDal reuse the caller's transaction or open and close their own. The EntityArgs and
 * ErrorArgs instances are shared, so each event sees whatever values the last caller left in them.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BrameRo.DataAccessLayer.AcadWrapper;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Math = System.Math;
using Vertex = DrasaVan.DataAccessLayer.Framework.Vertex;


namespace BrameRo.DataAccessLayer
{
	/// <summary>
	/// Data access for rooms stored on closed polylines. Each room keeps a "BRIROLIA" XData record
	/// (entity type, building, floor, room name, then settings) and a set of Xrecords in the
	/// polyline's extension dictionary, keyed by RoomDictionaryKeys.
	/// </summary>
	class AcadRoomDal : AcadEntityDal, IRoomDal
	{
		/// <summary>
		/// Binds Wrapper to the current database as a WrapRoom. Every Wrap, Write and WriteResults
		/// call below goes through this one instance.
		/// </summary>
		public AcadRoomDal()
			: base()
		{
			Wrapper = new WrapRoom(acCurDb);
		}

		/// <summary>
		/// Writes a room onto the polyline that room.Face.Id already names; no polyline is created
		/// here. Returns false when the id does not open as a Polyline, or when any step throws, in
		/// which case the error is raised through OnErrorOccured. A partial write is not rolled
		/// back here.
		/// </summary>
		public bool Insert(Room room, IConnectionDal conn)
		{
			bool startLocalTransaction = false;
			// The registered application name must exist in the drawing before XData tagged
			// "BRIROLIA" can be attached to the polyline.
			AddRegAppId("BRIROLIA");

			try
			{
				using (acCurDoc.LockDocument())
				{
					// StartNewConnection may replace conn. Its result records whether this call
					// owns the transaction; only then does the finally block end it. When it
					// returns false, the transaction belongs to the caller.
					startLocalTransaction = StartNewConnection(ref conn);
					Transaction acTrans = conn.CurrentTransaction as Transaction;
					// The "as" cast gives null for any other entity type, and that case returns
					// false below. An id that cannot be loaded makes GetObject throw instead,
					// which ends in the catch.
					Polyline polyline = acTrans.GetObject(AcadHelper.LoadId(acCurDb, room.Face.Id), OpenMode.ForWrite) as Polyline;

					if (polyline == null)
					{
						return false;
					}

					// XData goes first so the polyline carries its room identity before any
					// Xrecord is attached. Each Insert* helper below creates the extension
					// dictionary if the polyline has none.
					InsertXData(room, polyline);

					// InsertAreaValues also resets the Room object's own result collections to
					// default arrays. After Insert, the passed room no longer holds any results it
					// carried before.
					InsertAreaValues(room, polyline, acTrans);
					InsertPreAreaValues(room, polyline, acTrans);
					InsertAttachedWindows(room, polyline, acTrans);
					InsertPolyValues(room, polyline, acTrans);
					InsertPolyGridValues(room, polyline, acTrans);
					InsertTriangleValues(room, polyline, acTrans);

					InsertUCSVectorsValues(room, polyline, acTrans);

					// Colour index 256 is ByLayer, so the polyline takes its colour from
					// room.Face.LayerName.
					polyline.Layer = room.Face.LayerName;
					polyline.ColorIndex = 256;
					return true;
				}

			}
			catch (System.Exception ex)
			{
				OnErrorOccured(ex);
				return false;
			}
			finally
			{
				if (startLocalTransaction)
				{
					EndNewConnection(conn);
				}
			}
		}

		/// <summary>
		/// Strips room data from the polyline but does not erase it. XData for every registered
		/// application on it is cleared, and only the room keys are removed from the extension
		/// dictionary. Returns false when the face id does not resolve, or on any exception.
		/// </summary>
		public bool Delete(Room room, IConnectionDal conn)
		{
			bool startLocalTransaction = false;
			var polyID = AcadHelper.LoadId(acCurDb, room.Face.Id);

			if (polyID.IsNull)
			{
				return false;

			}

			try
			{
				using (acCurDoc.LockDocument())
				{
					startLocalTransaction = StartNewConnection(ref conn);
					Transaction acTrans = conn.CurrentTransaction as Transaction;
					Entity ent = acTrans.GetObject(polyID, OpenMode.ForWrite) as Entity;

					if (ent.XData != null)
					{
						// Each distinct application name in the XData gets its own assignment of a
						// buffer holding just that 1001 name. AutoCAD treats such a buffer as
						// "remove this application's data", so after the loop the entity holds no
						// XData from any application, not only "BRIROLIA".
						foreach (var trValue in ent.XData.AsArray()
							 .Cast<TypedValue>()
							 .Where(tv => tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
							 .Select(tv => tv.Value.ToString()))
						{
							ent.XData = new ResultBuffer(new[] { new TypedValue(1001, trValue) });
						}
					}

					ObjectId extDictId = ent.ExtensionDictionary;

					if (!extDictId.IsNull)
					{
						var extDict = acTrans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary;

						if (extDict != null)
						{
							// The entries are copied to a list first so that Remove does not
							// change the collection being enumerated. Keys outside AllRoomKeys,
							// for example those of other features, stay in the dictionary.
							foreach (DBDictionaryEntry item in extDict.Cast<DBDictionaryEntry>().ToList())
							{
								if (RoomDictionaryKeys.AllRoomKeys.Contains(item.Key.ToString()))
								{
									extDict.UpgradeOpen();
									extDict.Remove(item.Key);
								}
							}

							extDict.Dispose();
						}
					}

					// The polyline is left on the room's layer and set to ByLayer colour, the same
					// as after Insert.
					ent.Layer = room.Face.LayerName;
					ent.ColorIndex = 256;
					return true;
				}

			}
			catch (System.Exception ex)
			{
				OnErrorOccured(ex);
				return false;
			}
			finally
			{
				if (startLocalTransaction)
				{
					EndNewConnection(conn);
				}
			}
		}

		/// <summary>
		/// Loads every room with all its attached keys. A pair that fails to wrap is reported and
		/// skipped, so the list can be shorter than the number of room polylines. EntityAdded fires
		/// once per room, with the shared EntityArgs set to that room's name.
		/// </summary>
		public List<Room> SelectAll()
		{
			List<Room> rooms = new List<Room>();

			foreach (var pair in GetPolylinesExtDictionary(EntityType.Room, RoomDictionaryKeys.AllRoomKeys, true, "", null))
			{
				try
				{
					Polyline ent = pair.Key;
					Dictionary<string, object> extDict = pair.Value;

					Room room = Wrapper.Wrap(extDict, ent) as Room;
					rooms.Add(room);

					EntityArgs.Id = room.Name;
					EntityArgs.Type = EntityType.Room.ToString();
					OnEntityAdded(this, EntityArgs);
					// The pair's dictionary is emptied once the Room has been built from it, so
					// nothing else can read it afterwards.
					extDict.Clear();
				}
				catch (System.Exception ex)
				{
					OnErrorOccured(ex);
				}
			}

			return rooms;
		}

		/// <summary>
		/// Returns the first room whose pair wraps without an exception. If wrapping throws, the
		/// error is reported and the next pair is tried. Returns null when no pair wraps.
		/// </summary>
		public Room SelectLucky()
		{
			Room room = null;
			foreach (var pair in GetPolylinesExtDictionary(EntityType.Room, RoomDictionaryKeys.AllRoomKeys, false, "", null))
			{
				try
				{
					Polyline ent = pair.Key;
					Dictionary<string, object> extDict = pair.Value;

					room = Wrapper.Wrap(extDict, ent) as Room;
					extDict.Clear();
					break;
				}
				catch (System.Exception ex)
				{
					OnErrorOccured(ex);
				}
			}
			return room;
		}

		/// <summary>
		/// Each ID's SessionId must hold a boxed ObjectId; any other value throws
		/// InvalidCastException here, before the scan starts. The flags are passed on unchanged to
		/// SelectRoomsFromSelectionIDs.
		/// </summary>
		public List<Room> SelectBy(ID[] ids, bool loadAttachedData = false, bool loadTexts = false)
		{
			int count = ids.Count();
			var objIDs = new ObjectId[count];

			for (int i = 0; i < count; i++)
			{
				objIDs[i] = (ObjectId)ids[i].SessionId;
			}

			return SelectRoomsFromSelectionIDs(objIDs, loadAttachedData, loadTexts);
		}

		/// <summary>
		/// On .NET Framework this attribute lets the AccessViolationException catch below actually
		/// run for a fault raised inside GetSelection. Both catch blocks log, raise the error event
		/// and rethrow, so the caller still sees the exception.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		public List<Room> SelectRoomsFromCommand(string msg, bool loadAttachedData = false, bool loadTexts = false)
		{
			var pso = new PromptSelectionOptions { MessageForAdding = msg };

			PromptSelectionResult psr = null;
			try
			{
				psr = acCurEd.GetSelection(pso);
			}
			catch (AccessViolationException ex)
			{
				Logger.Log(ex);
				OnErrorOccured(ex);
				throw ex;
			}
			catch (System.Exception ex)
			{
				Logger.Log(ex);
				OnErrorOccured(ex);
				throw ex;
			}


			// A cancelled prompt, or a selection with no objects, returns null rather than an
			// empty list, so callers must check for null.
			if (psr.Status != PromptStatus.OK || psr.Value.Count == 0)
				return null;

			return SelectRoomsFromSelectionIDs(psr.Value.GetObjectIds(), loadAttachedData, loadTexts);
		}

		/// <summary>
		/// Prompts for a single entity. AddAllowedClass with exactMatch false accepts Polyline and
		/// its subclasses, and any other pick shows the reject message. The transaction below only
		/// confirms the type: it is disposed without Commit, which aborts it, and the room is then
		/// read in a separate lookup.
		/// </summary>
		public Room SelectRoomFromCommand(string msg, bool loadAttachedData = false, bool loadTexts = false)
		{
			var peo = new PromptEntityOptions(msg);
			peo.SetRejectMessage("\nSelection must be a 2D Polyline.");
			peo.AddAllowedClass(typeof(Polyline), false);

			var per = acCurEd.GetEntity(peo);

			if (per.Status == PromptStatus.OK)
			{
				using (acCurDoc.LockDocument())
				{
					using (Transaction acTrans = acCurDoc.Database.TransactionManager.StartTransaction())
					{
						DBObject obj = acTrans.GetObject(per.ObjectId, OpenMode.ForRead);

						if (obj != null)
						{
							Polyline poly = obj as Polyline;

							if (poly != null)
							{
								// Returns whatever the single-id lookup gives, which is null when
								// the picked polyline yields no room pair.
								return SelectRoomFromSelectionID(poly.ObjectId, loadAttachedData, loadTexts);
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Despite the name, this collects room.UniqueId values for the rooms of one group. Only
		/// the light-weight keys are loaded, which is enough to build each room's identity.
		/// </summary>
		public List<string> SelectNamesBy(string groupId)
		{
			List<string> rooms = new List<string>();

			foreach (var pair in GetPolylinesExtDictionary(EntityType.Room, RoomDictionaryKeys.LightWeightKeys, true, groupId, null))
			{
				try
				{
					Polyline ent = pair.Key;
					Dictionary<string, object> extDict = pair.Value;

					Room room = Wrapper.Wrap(extDict, ent) as Room;
					rooms.Add(room.UniqueId);

					EntityArgs.Id = room.Name;
					EntityArgs.Type = EntityType.Room.ToString();
					OnEntityAdded(this, EntityArgs);
					extDict.Clear();
				}
				catch (System.Exception ex)
				{
					OnErrorOccured(ex);
				}
			}

			return rooms;
		}

		/// <summary>
		/// The value "-1" matches anything at its level. Otherwise the match ignores case, because
		/// both sides are lowered. With buildingId "A", floorId "-1" and roomId "-1", every room in
		/// building A is added, e.g. "A_L1_R01". The stored casing is kept in the result, and the
		/// OrdinalIgnoreCase set keeps only one of any names that differ only in case. A null
		/// argument throws before any scan.
		/// </summary>
		public HashSet<string> SelectNamesBy(string buildingId, string floorId, string roomId)
		{
			var Names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			buildingId = buildingId.ToLower();
			floorId = floorId.ToLower();
			roomId = roomId.ToLower();

			foreach (var pair in GetPolylinesExtDictionary(EntityType.Room, null, true, "", null))
			{
				try
				{
					var value = pair.Value;
					// XData slots 2, 3 and 4 are the building, floor and room name, in the order
					// InsertXData writes them. XData shorter than five entries throws here; the
					// error is reported and that polyline is skipped.
					var xData = (TypedValue[])value[AcadEntityDataKeys.XData];

					if (buildingId == "-1" || buildingId == xData[2].Value.ToString().ToLower())
					{
						if (floorId == "-1" || floorId == xData[3].Value.ToString().ToLower())
						{
							if (roomId == "-1" || roomId == xData[4].Value.ToString().ToLower())
							{
								Names.Add($"{xData[2].Value.ToString()}_{xData[3].Value.ToString()}_{xData[4].Value.ToString()}");
							}
						}
					}

					value.Clear();
				}
				catch (System.Exception ex)
				{
					OnErrorOccured(ex);
				}
			}

			return Names;
		}

		/// <summary>
		/// loadAttachedData chooses between the full key set and the light-weight one. Otherwise
		/// this behaves like SelectAll, restricted to groupId.
		/// </summary>
		public List<Room> SelectByGroup(string groupId, bool loadAttachedData)
		{
			var rooms = new List<Room>();

			List<string> keys = loadAttachedData ? RoomDictionaryKeys.AllRoomKeys : RoomDictionaryKeys.LightWeightKeys;

			foreach (var pair in GetPolylinesExtDictionary(EntityType.Room, keys, true, groupId, null))
			{
				try
				{
					Polyline ent = pair.Key;
					Dictionary<string, object> extDict = pair.Value;

					Room room = Wrapper.Wrap(extDict, ent) as Room;
					rooms.Add(room);

					EntityArgs.Id = room.Name;
					EntityArgs.Type = EntityType.Room.ToString();
					OnEntityAdded(this, EntityArgs);
					extDict.Clear();
				}
				catch (System.Exception ex)
				{
					OnErrorOccured(ex);
				}
			}

			return rooms;
		}

		/// <summary>
		/// Finds the first room whose stored window references name the given window, comparing
		/// building, floor and window name without regard to case. A room can hold its references
		/// in two forms. Name triples under AttachedWindows are checked first; handles under
		/// AttachedWindowsHandle are used only when the triple key is absent.
		/// </summary>
		public Room SelectByWindowID(string buildingId, string floorId, string windowId)
		{
			var win_ref = new[] { string.Empty, string.Empty, string.Empty };
			var keys = new List<string>() { RoomDictionaryKeys.AttachedWindows, RoomDictionaryKeys.AttachedWindowsHandle };

			var win_Dal = DataLayerFactory.CreateDalInstance("Window") as IWindowDal;
			TypedValue[] ids;

			buildingId = buildingId.ToLower();
			floorId = floorId.ToLower();
			windowId = windowId.ToLower();
			Window win;

			foreach (var pair in GetPolylinesExtDictionary(EntityType.Room, keys, true, "", null))
			{
				try
				{
					Polyline poly = pair.Key;
					Dictionary<string, object> extDict = pair.Value;

					bool roomFound = false;
					if (extDict.ContainsKey(RoomDictionaryKeys.AttachedWindows))
					{
						ids = (TypedValue[])extDict["AttachedWindows"];
						if (ids == null) continue;

						// Triples are read three entries at a time. A list whose length is not a
						// multiple of three throws IndexOutOfRange; that room is reported and
						// skipped.
						for (int i = 0; i < ids.Length; i += 3)
						{
							win_ref[0] = ids[i].Value.ToString().ToLower();
							win_ref[1] = ids[i + 1].Value.ToString().ToLower();
							win_ref[2] = ids[i + 2].Value.ToString().ToLower();

							if (win_ref[0] == buildingId && win_ref[1] == floorId && win_ref[2] == windowId)
							{
								roomFound = true;
								break;
							}
						}
					}
					else if (extDict.ContainsKey(RoomDictionaryKeys.AttachedWindowsHandle))
					{
						ids = (TypedValue[])extDict[RoomDictionaryKeys.AttachedWindowsHandle];
						if (ids == null) continue;

						// Each handle is turned into an ID, revalidated by ReloadId, and loaded
						// through the window DAL outside any transaction. The window's own names
						// are then compared, so a handle of an erased window simply fails to
						// match.
						for (int i = 0; i < ids.Length; i++)
						{
							var win_Handle = ids[i];
							var winId = new ID(win_Handle.Value.ToString());
							ReloadId(winId);

							if (!ID.IsNull(winId))
							{
								win = win_Dal.SelectBy(winId, null);
								if (win != null && win.BuildingName.ToLower() == buildingId && win.FloorName.ToLower() == floorId && win.Name.ToLower() == windowId)
								{
									win_ref[0] = win.BuildingName.ToLower();
									win_ref[1] = win.FloorName.ToLower();
									win_ref[2] = win.Name.ToLower();
									roomFound = true;
									break;
								}
							}
						}

					}

					// The scan loaded only the window keys. On a match, a fresh dictionary is
					// seeded with Area and the XData already read, and then filled with every room
					// key. The returned room is therefore complete. The transaction only reads and
					// is disposed without Commit.
					if (roomFound)
					{
						ids = (TypedValue[])extDict[AcadEntityDataKeys.XData];

						var keyValues = new Dictionary<string, object>() { { "Area", poly.Area },
														{ AcadEntityDataKeys.XData, ids } };
						using (var tran = acCurDb.TransactionManager.StartTransaction())
						{
							GetExtensionDictionary(poly, RoomDictionaryKeys.AllRoomKeys, tran, keyValues);
							return Wrapper.Wrap(keyValues, poly) as Room;
						}
					}

					extDict.Clear();

				}
				catch (System.Exception ex)
				{
					OnErrorOccured(ex);
				}
			}

			return null;
		}

		/// <summary>
		/// Attaches the owning Room to each window that has a RoomId but no Room yet. Windows
		/// already linked, and null entries, are skipped. All lookups share one transaction, and
		/// any exception is rethrown after that transaction is ended.
		/// </summary>
		public void SelectRoomBy(List<Window> wins, IConnectionDal conn)
		{
			bool startLocalTransaction = false;

			try
			{
				startLocalTransaction = StartNewConnection(ref conn);
				Transaction acTrans = conn.CurrentTransaction as Transaction;

				foreach (var window in wins)
				{
					if (window != null && window.RoomId != null && window.Room == null)
						SelectRoomBy(window, acTrans);
				}

			}
			catch (System.Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (startLocalTransaction)
				{
					EndNewConnection(conn);
				}
			}
		}

		/// <summary>
		/// Returns without setting win.Room when any of these holds: the RoomId does not resolve,
		/// the object is not a polyline, it has no "BRIROLIA" XData, or slot 1 is not the room
		/// type. The type test ignores case: InsertXData writes "ROOM", and
		/// EntityType.Room.ToString() gives "Room", so the two match.
		/// </summary>
		private void SelectRoomBy(Window win, Transaction acTrans)
		{
			var keyValues = new Dictionary<string, object>();

			try
			{
				using (acCurDoc.LockDocument())
				{
					ObjectId roomPolyId = AcadHelper.LoadId(acCurDb, win.RoomId);
					if (roomPolyId.IsNull) return;
					var poly = acTrans.GetObject(roomPolyId, OpenMode.ForRead) as Polyline;
					if (poly == null) return;

					using (ResultBuffer dataRb = poly.GetXDataForApplication("BRIROLIA"))
					{
						if (dataRb == null)
							return;

						TypedValue[] tva = dataRb.AsArray();

						if (string.Equals(tva[1].Value.ToString(), EntityType.Room.ToString(), StringComparison.OrdinalIgnoreCase))
						{
							keyValues.Add("Area", poly.Area);
							keyValues.Add(AcadEntityDataKeys.XData, tva);
							GetExtensionDictionary(poly, RoomDictionaryKeys.AllRoomKeys, acTrans, keyValues);
							win.Room = Wrapper.Wrap(keyValues, poly) as Room;
						}

						tva = null;
					}
				}
			}
			catch (System.Exception ex)
			{
				throw ex;
			}

		}

		/// <summary>
		/// Unlike SelectNamesBy and SelectRoomsBy, "-1" is no wildcard here; all three names must
		/// match, ignoring case. Only the first matching polyline is wrapped, with every room key
		/// loaded, and null is returned when none matches.
		/// </summary>
		public Room SelectRoomBy(string buildingId, string floorId, string roomId)
		{
			buildingId = buildingId.ToLower();
			floorId = floorId.ToLower();
			roomId = roomId.ToLower();

			foreach (var pair in GetPolylinesExtDictionary(EntityType.Room, null, true, "", null))
			{
				try
				{
					Polyline poly = pair.Key;
					Dictionary<string, object> extDict = pair.Value;

					var xData = (TypedValue[])extDict[AcadEntityDataKeys.XData];

					if (buildingId == xData[2].Value.ToString().ToLower()
						&& floorId == xData[3].Value.ToString().ToLower()
						&& roomId == xData[4].Value.ToString().ToLower())
					{
						var keyValues = new Dictionary<string, object>() { { "Area", poly.Area },
																	{ AcadEntityDataKeys.XData, xData } };
						using (var tran = acCurDb.TransactionManager.StartTransaction())
						{
							GetExtensionDictionary(poly, RoomDictionaryKeys.AllRoomKeys, tran, keyValues);
							return Wrapper.Wrap(keyValues, poly) as Room;
						}
					}
					extDict.Clear();

				}
				catch (System.Exception ex)
				{
					OnErrorOccured(ex);
				}
			}
			return null;
		}

		public List<Room> SelectRoomsBy(string buildingId, string floorId, string roomId, bool loadAttachedData)
		{
			var rooms = new List<Room>();
			buildingId = buildingId.ToLower();
			floorId = floorId.ToLower();
			roomId = roomId.ToLower();

			// The scan runs first, and one transaction is then opened and shared by every
			// extension-dictionary read. It is never committed, which is harmless because nothing
			// is written.
			var polyExDicts = GetPolylinesExtDictionary(EntityType.Room, null, true, "", null);

			using (var tran = acCurDb.TransactionManager.StartTransaction())
			{
				foreach (var pair in polyExDicts)
				{
					try
					{
						Polyline poly = pair.Key;
						Dictionary<string, object> extDict = pair.Value;
						var ok = false;
						// The XData array is held in a local before the pair's dictionary is
						// cleared, so the filter and the later wrap can still use it.
						var xData = (TypedValue[])extDict[AcadEntityDataKeys.XData];

						if (buildingId == "-1" || buildingId == xData[2].Value.ToString().ToLower())
						{
							if (floorId == "-1" || floorId == xData[3].Value.ToString().ToLower())
							{
								if (roomId == "-1" || roomId == xData[4].Value.ToString().ToLower())
								{
									ok = true;
								}
							}
						}

						extDict.Clear();

						if (!ok) continue;

						// A fresh dictionary is built for each matching room, seeded with Area and
						// XData. loadAttachedData decides how many Xrecords GetExtensionDictionary
						// adds to it.
						var keys = loadAttachedData ? RoomDictionaryKeys.AllRoomKeys : RoomDictionaryKeys.LightWeightKeys;
						var keyValues = new Dictionary<string, object>() { { "Area", poly.Area },
																	{ AcadEntityDataKeys.XData, xData } };

						GetExtensionDictionary(poly, keys, tran, keyValues);

						Room room = Wrapper.Wrap(keyValues, poly) as Room;

						rooms.Add(room);

						keyValues.Clear();

						EntityArgs.Id = room.Name;
						OnEntityAdded(this, EntityArgs);
					}
					catch (System.Exception ex)
					{
						OnErrorOccured(ex);
					}
				}
			}
			return rooms;
		}

		/// <summary>
		/// Select details of windows from associated rooms and add them to the room object
		/// </summary>
		/// <param name="rooms"></param>
		/// <param name="conn"></param>
		public void SelectWindows(List<Room> rooms, IConnectionDal conn)
		{
			bool startLocalTransaction = false;

			// An empty list returns at once, without creating the window DAL or starting a
			// transaction.
			if (rooms.HasNoElement())
			{
				return;
			}

			// The window DAL is obtained by name from DataLayerFactory. The "as" cast leaves it
			// null if the factory returns another type.
			var win_Dal = DataLayerFactory.CreateDalInstance("Window") as IWindowDal;

			try
			{
				startLocalTransaction = StartNewConnection(ref conn);

				foreach (var r in rooms)
				{
					SelectWindow(r, win_Dal, conn);
					EntityArgs.Id = r.Name;
					EntityArgs.Type = EntityType.Room.ToString();
					OnEntityAdded(this, EntityArgs);
				}
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (startLocalTransaction)
				{
					EndNewConnection(conn);
				}
			}
		}

		/// <summary>
		/// Rebuilds room.Windows from the references the room holds. Handles in WinIds take
		/// priority; the comma-separated WinRefs are used only when WinIds is empty. A reference
		/// that no longer yields a window is removed from the room's own list. The loop index steps
		/// back one place so the element that shifted into that slot is not skipped. Every loaded
		/// window finally gets Room set back to this room.
		/// </summary>
		private void SelectWindow(Room room, IWindowDal winDal, IConnectionDal conn)
		{
			if (room == null)
				return;

			Window win = null;

			if (room.Windows == null)
				room.Windows = new List<Window>();
			else
				room.Windows.Clear();

			if (room.WinIds.Count > 0)
			{
				for (int w = 0; w < room.WinIds.Count; w++)
				{
					win = null;

					ID ref_id = room.WinIds[w];
					ReloadId(ref_id);

					if (!ID.IsNull(ref_id))
					{
						win = winDal.SelectBy(ref_id, conn);

						if (win != null)
						{
							// A second window with the same handle is logged and not added.
							// Because win is not null, its entry stays in WinIds.
							if (room.Windows.Any(x => x.Face.Id.HandleId == ref_id.HandleId))
							{
								Logger.Log(string.Format("Window: {0} is duplicated on Room: {1}", win.UniqueId, room.UniqueId));
							}
							else
							{
								room.Windows.Add(win);
							}
						}
					}

					if (win == null)
					{
						// Example: WinIds is [a, b, c] and b fails. b is removed at index 1 and w
						// drops to 0; the loop's increment brings w back to 1, which now holds c.
						room.WinIds.RemoveAt(w);
						w--;
					}
				}
			}
			else
			{
				for (int w = 0; w < room.WinRefs.Count; w++)
				{
					string ref_name = room.WinRefs.ElementAt(w);
					// Each entry must split into at least three comma-separated parts: building,
					// floor and window name. Fewer parts throw; the exception leaves SelectWindow
					// and is rethrown by SelectWindows.
					win = winDal.SelectBy(ref_name.Split(',')[0], ref_name.Split(',')[1], ref_name.Split(',')[2], conn);

					if (win != null)
					{
						room.Windows.Add(win);
					}
					else
					{
						room.WinRefs.Remove(ref_name);
						w--;
					}
				}
			}

			foreach (Window w in room.Windows)
			{
				w.Room = room;
			}

		}

		/// <summary>
		/// Rereads one room from the drawing into a new Room object; the passed instance is only
		/// used for its face id and name. The transaction is committed even though it only reads.
		/// Returns null when the polyline is gone or cannot be read.
		/// </summary>
		public Room Reload(Room room, bool loadAttachedData)
		{
			var keys = loadAttachedData ? RoomDictionaryKeys.AllRoomKeys : RoomDictionaryKeys.LightWeightKeys;

			using (acCurDoc.LockDocument())
			{
				using (var tran = acCurDb.TransactionManager.StartTransaction())
				{
					var ret = ReloadRoom(room, keys, tran);
					tran.Commit();
					return ret;
				}
			}
		}
		/// <summary>
		/// Rooms that cannot be reloaded are dropped. The result can therefore be shorter than the
		/// input, and its indexes need not line up with it.
		/// </summary>
		public List<Room> Reload(List<Room> rooms, bool loadAttachedData)
		{
			var ret = new List<Room>();
			var keys = loadAttachedData ? RoomDictionaryKeys.AllRoomKeys : RoomDictionaryKeys.LightWeightKeys;

			using (acCurDoc.LockDocument())
			{
				using (var tran = acCurDb.TransactionManager.StartTransaction())
				{
					foreach (var room in rooms)
					{
						var obj = ReloadRoom(room, keys, tran);
						if (obj != null)
							ret.Add(obj);
					}
					tran.Commit();
				}
			}

			return ret;
		}
		/// <summary>
		/// Unlike Update and SelectRoomBy(Window), this does not check the type slot. Any polyline
		/// carrying "BRIROLIA" XData is wrapped as a Room. Errors are reported, not thrown, and
		/// give null.
		/// </summary>
		private Room ReloadRoom(Room room, List<string> keys, Transaction acTrans)
		{
			Room ret = null;

			try
			{
				var polyID = AcadHelper.LoadId(acCurDb, room.Face.Id);
				if (polyID.IsNull)
				{
					return null;
				}

				var poly = acTrans.GetObject(polyID, OpenMode.ForRead) as Polyline;

				if (poly == null)
				{
					return null;
				}

				var keyValues = new Dictionary<string, object>();

				using (ResultBuffer dataRb = poly.GetXDataForApplication("BRIROLIA"))
				{
					if (dataRb == null)
						return null;

					TypedValue[] tva = dataRb.AsArray();

					// Area and XData are added to every dictionary before the Xrecords are read,
					// so the wrapper always gets the polyline's current area.
					keyValues.Add("Area", poly.Area);
					keyValues.Add(AcadEntityDataKeys.XData, tva);

					tva = null;
				}

				GetExtensionDictionary(poly, keys, acTrans, keyValues);

				if (keyValues.Count > 0)
				{
					ret = Wrapper.Wrap(keyValues, poly) as Room;
					EntityArgs.Id = room.Name;
					OnEntityAdded(this, EntityArgs);
				}
			}
			catch (System.Exception ex)
			{
				OnErrorOccured(ex);
			}

			return ret;
		}

		/// <summary>
		/// Updates every room inside one shared transaction. A single EntityUpdated event then
		/// covers the whole list. Its Method is the first room's CalculationType, or empty when the
		/// list is empty or starts with null. The per-room events raised inside the loop set
		/// EntityArgs.Type to "LABEL"; it is set back to Room before this final event.
		/// </summary>
		public void Update(List<Room> rooms, IConnectionDal conn)
		{
			bool startLocalTransaction = false;

			try
			{
				startLocalTransaction = StartNewConnection(ref conn);
				Transaction acTrans = conn.CurrentTransaction as Transaction;

				foreach (var r in rooms)
				{
					Update(r, acTrans);
				}

				EntityArgs.Type = EntityType.Room.ToString();
				EntityArgs.Method = rooms.Count > 0 && rooms[0] != null ? rooms[0].CalculationType.ToString() : "";
				OnEntityUpdated(rooms, EntityArgs);
			}
			catch (System.Exception ex)
			{
				OnErrorOccured(ex);
				throw ex;
			}
			finally
			{
				if (startLocalTransaction)
				{
					EndNewConnection(conn);
				}
			}
		}

		/// <summary>
		/// The single-room form raises only the per-room event from the private Update, not a list
		/// event. Exceptions are rethrown after any local transaction is ended.
		/// </summary>
		public void Update(Room room, IConnectionDal conn)
		{
			bool startLocalTransaction = false;

			try
			{
				startLocalTransaction = StartNewConnection(ref conn);
				Transaction acTrans = conn.CurrentTransaction as Transaction;
				Update(room, acTrans);
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (startLocalTransaction)
				{
					EndNewConnection(conn);
				}
			}
		}

		/// <summary>
		/// Writes a room's settings and attached data back to its polyline. A face id that does not
		/// resolve raises the error event and returns without throwing. A polyline without
		/// "BRIROLIA" XData, or with another type in slot 1, is left untouched.
		/// </summary>
		private void Update(Room room, Transaction acTrans)
		{
			var polyID = AcadHelper.LoadId(acCurDb, room.Face.Id);

			if (polyID.IsNull)
			{
				EntityArgs.Id = room.UniqueId;
				// The error event is raised with ErrorArgs filled in for this room.
				ErrorArgs.Details = string.Empty;
				ErrorArgs.Source = string.Empty;
				ErrorArgs.ErrorMessage = string.Format("Update - room {0} polyline is not valid", room.UniqueId);
				ErrorArgs.Entity = room;
				ErrorArgs.OperationMode = OperationMode.Write;
				OnErrorOccured(this, ErrorArgs);
				return;
			}

			var keyValues = new Dictionary<string, object>();
			var keys = RoomDictionaryKeys.AllRoomKeys;

			try
			{
				using (acCurDoc.LockDocument())
				{

					// The fourth argument is forceOpenOnLockedLayer, so rooms on locked layers can
					// still be written. Erased objects are not opened.
					var poly = acTrans.GetObject(polyID, OpenMode.ForWrite, false, true) as Polyline;

					if (poly == null)
					{
						return;
					}

					using (ResultBuffer dataRb = poly.GetXDataForApplication("BRIROLIA"))
					{
						if (dataRb == null)
							return;

						TypedValue[] tva = dataRb.AsArray();

						if (!string.Equals(tva[1].Value.ToString(), EntityType.Room.ToString(), StringComparison.OrdinalIgnoreCase))
						{
							tva = null;
							return;
						}

						keyValues.Add("Area", poly.Area);
						keyValues.Add(AcadEntityDataKeys.XData, tva);

						// Existing Xrecords are read, opened for write, into keyValues, so
						// Wrapper.Write starts from what the drawing holds.
						GetExtensionDictionary(poly, keys, acTrans, keyValues, OpenMode.ForWrite);

						// Each of these keys is added with a null value when the drawing has no
						// Xrecord for it. Every such key is then present in the dictionary when
						// Wrapper.Write and SetExtensionDictionary run.
						if (!keyValues.ContainsKey(RoomDictionaryKeys.SurfacesReflectivity))
							keyValues.Add(RoomDictionaryKeys.SurfacesReflectivity, null);
						if (!keyValues.ContainsKey(RoomDictionaryKeys.AttachedWindowsHandle))
							keyValues.Add(RoomDictionaryKeys.AttachedWindowsHandle, null);
						if (!keyValues.ContainsKey(RoomDictionaryKeys.PolyGridValues))
							keyValues.Add(RoomDictionaryKeys.PolyGridValues, null);
						if (!keyValues.ContainsKey(RoomDictionaryKeys.PolyValues))
							keyValues.Add(RoomDictionaryKeys.PolyValues, null);
						if (!keyValues.ContainsKey(RoomDictionaryKeys.TrigValues))
							keyValues.Add(RoomDictionaryKeys.TrigValues, null);
						if (!keyValues.ContainsKey(RoomDictionaryKeys.UCSVectors))
							keyValues.Add(RoomDictionaryKeys.UCSVectors, null);

						Wrapper.Write(room, poly, ref keyValues);

						// The XData is replaced with whatever array Wrapper.Write left under the
						// XData key. That entry must stay a TypedValue[] whose first value is the
						// registered application name.
						poly.XData = new ResultBuffer((TypedValue[])keyValues[AcadEntityDataKeys.XData]);

						SetExtensionDictionary(poly, acTrans, keys, keyValues);
						tva = null;
						EntityArgs.Type = "LABEL";
						OnEntityUpdated(room, EntityArgs);
					}
				}
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Rewrites the stored window handles from room.WinIds, putting the hex form of -1,
		/// "FFFFFFFF", wherever the id equals window_Id or is null. Positions and count are kept:
		/// WinIds [a, w, b] with window_Id w becomes [a, FFFFFFFF, b]. room.WinIds itself is not
		/// changed. If the polyline has no AttachedWindowsHandle record, the values read are
		/// written back without this step. The method commits its own transaction.
		/// </summary>
		public void RemoveWindowsRef(Room room, ID window_Id)
		{
			var polyID = AcadHelper.LoadId(acCurDb, room.Face.Id);
			if (polyID.IsNull)
				return;
			var keyValues = new Dictionary<string, object>();

			try
			{
				using (acCurDoc.LockDocument())
				{

					using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
					{
						var poly = acTrans.GetObject(polyID, OpenMode.ForWrite, false, true) as Polyline;

						if (poly == null)
							return;

						using (ResultBuffer dataRb = poly.GetXDataForApplication("BRIROLIA"))
						{
							if (dataRb == null)
								return;

							TypedValue[] tva = dataRb.AsArray();

							if (!string.Equals(tva[1].Value.ToString(), EntityType.Room.ToString(), StringComparison.OrdinalIgnoreCase))
								return;

							GetExtensionDictionary(poly, RoomDictionaryKeys.AttachedWindowKeys, acTrans, keyValues, OpenMode.ForWrite);

							if (keyValues.ContainsKey(RoomDictionaryKeys.AttachedWindowsHandle))
							{
								var values = new TypedValue[room.WinIds.Count];

								for (int i = 0; i < room.WinIds.Count; i++)
								{
									var winId = room.WinIds[i];
									if (winId != null && winId.HandleId != window_Id.HandleId)
									{
										values[i] = new TypedValue(1000, winId.HandleId);
									}
									else
									{
										values[i] = new TypedValue(1000, ((Int32)(-1)).ToString("X"));
									}
								}

								keyValues[RoomDictionaryKeys.AttachedWindowsHandle] = values;
							}

							SetExtensionDictionary(poly, acTrans, RoomDictionaryKeys.AttachedWindowKeys, keyValues);

							acTrans.Commit();

						}

					}
				}

			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Lets Wrapper.Write refill the attached-window keys from the room and commits its own
		/// transaction. Unlike Update, it does not touch the XData.
		/// </summary>
		public void UpdateWindowsRef(Room room)
		{
			var polyID = AcadHelper.LoadId(acCurDb, room.Face.Id);
			var keyValues = new Dictionary<string, object>();

			if (polyID.IsNull)
				return;

			try
			{
				using (acCurDoc.LockDocument())
				{

					using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
					{
						var poly = acTrans.GetObject(polyID, OpenMode.ForWrite, false, true) as Polyline;

						if (poly == null)
							return;

						using (ResultBuffer dataRb = poly.GetXDataForApplication("BRIROLIA"))
						{
							if (dataRb == null)
								return;

							TypedValue[] tva = dataRb.AsArray();

							if (!string.Equals(tva[1].Value.ToString(), EntityType.Room.ToString(), StringComparison.OrdinalIgnoreCase))
								return;

							GetExtensionDictionary(poly, RoomDictionaryKeys.AttachedWindowKeys, acTrans, keyValues, OpenMode.ForWrite);


							Wrapper.Write(room, poly, ref keyValues);

							// Any AreaValues entry is removed before SetExtensionDictionary runs,
							// so only the remaining entries are passed to the write.
							if (keyValues.ContainsKey(RoomDictionaryKeys.AreaValues))
								keyValues.Remove(RoomDictionaryKeys.AreaValues);

							SetExtensionDictionary(poly, acTrans, RoomDictionaryKeys.AttachedWindowKeys, keyValues);

							acTrans.Commit();

						}

					}
				}

			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

		public void WriteResults(List<Room> rooms, CalculationType calcType, Regulations regulation)
		{
			//Check if there is a pending command in Editor. 
			//if true then send cancel command to stop the pending command to avoid eRuntimeError
			if (!this.isQuiescent())
			{
				Logger.Log($"{this.ActiveCommand()} command is pending and will be cancelled to avoid conflict with write result");
				// Three ESC characters (char 27) are sent to the command line to end the pending
				// command before the document is locked and written.
				SendCommand($"{(char)27}{(char)27}{(char)27}");
			}

			// One dictionary is shared by every room; each helper clears it before filling it.
			var keyValues = new Dictionary<string, object>();

			try
			{
				using (acCurDoc.LockDocument())
				{
					using (var acTrans = acCurDb.TransactionManager.StartTransaction())
					{
						// Every room is written in a single transaction. A failure on one room is
						// reported through ErrorArgs and the loop goes on, so one bad room does
						// not stop the others. The transaction is committed once after the loop,
						// followed by one EntityUpdated event for the whole list.
						foreach (var room in rooms)
						{
							try
							{
								var polyId = AcadHelper.LoadId(acCurDb, room.Face.Id);

								// A room whose face id no longer resolves is searched for by name
								// in WriteResultsByRef. Otherwise its polyline is opened directly.
								if (polyId.IsNull)
								{
									WriteResultsByRef(room, calcType, regulation, keyValues, acTrans);
								}
								else
								{
									WriteResultsByObjectId(room, calcType, regulation, keyValues, acTrans, polyId);
								}

							}
							catch (System.Exception ex)
							{
								ErrorArgs.Details = ex.StackTrace;
								ErrorArgs.ErrorMessage = ex.Message;
								ErrorArgs.Source = ex.Source;
								ErrorArgs.OperationMode = OperationMode.Write;
								OnErrorOccured(this, ErrorArgs);
							}
						}

						acTrans.Commit();
						EntityArgs.Type = EntityType.Room.ToString();
						EntityArgs.Method = calcType.ToString();
						OnEntityUpdated(rooms, EntityArgs);
					}
				}

			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}


		/// <summary>
		/// Writes the results of a single room. On failure the error is reported and rethrown; the
		/// transaction is then disposed without Commit, which aborts it, so nothing from the failed
		/// write is kept.
		/// </summary>
		public void WriteResult(Room room, CalculationType calcType, Regulations regulation)
		{
			var keyValues = new Dictionary<string, object>();

			try
			{
				using (acCurDoc.LockDocument())
				{

					using (var acTrans = acCurDb.TransactionManager.StartTransaction())
					{
						var polyId = AcadHelper.LoadId(acCurDb, room.Face.Id);

						if (polyId.IsNull)
						{
							WriteResultsByRef(room, calcType, regulation, keyValues, acTrans);
						}
						else
						{
							WriteResultsByObjectId(room, calcType, regulation, keyValues, acTrans, polyId);
						}

						acTrans.Commit();
					}

				}

			}
			catch (System.Exception ex)
			{
				ErrorArgs.Details = ex.StackTrace;
				ErrorArgs.ErrorMessage = ex.Message;
				ErrorArgs.Source = ex.Source;
				ErrorArgs.OperationMode = OperationMode.Write;
				OnErrorOccured(this, ErrorArgs);
				throw ex;
			}
		}

		/// <summary>
		/// Scans every lightweight polyline in the drawing for the room's building, floor and name.
		/// The comparison is exact and case-sensitive, unlike the lowered matching in the Select
		/// methods. The first successful write ends the search.
		/// </summary>
		private void WriteResultsByRef(Room room, CalculationType calcType, Regulations regulation, Dictionary<string, object> extDict, Transaction acTrans)
		{
			var keys = SelectEntitiesBy(ACADENTITY.LWPOLYLINE, acTrans);

			extDict.Clear();
			bool found = false;
			foreach (var id in keys)
			{
				if (!id.IsNull && !id.IsErased && id.IsValid)
				{
					var poly = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Polyline;
					if (poly == null)
					{
						continue;
					}

					using (ResultBuffer dataRb = poly.GetXDataForApplication("BRIROLIA"))
					{
						if (dataRb == null)
							continue;

						TypedValue[] tva = dataRb.AsArray();

						if (!string.Equals(tva[1].Value.ToString(), EntityType.Room.ToString(), StringComparison.OrdinalIgnoreCase))
						{
							tva = null;
							continue;
						}

						var buildingId = tva[2].Value.ToString();
						var floorId = tva[3].Value.ToString();
						var roomId = tva[4].Value.ToString();

						if (buildingId == room.BuildingName && floorId == room.FloorName && roomId == room.Name)
						{
							try
							{
								GetExtensionDictionary(poly, RoomDictionaryKeys.ResultKeys, acTrans, extDict, OpenMode.ForWrite);
								Wrapper.WriteResults(room, poly, ref extDict, calcType, regulation);
								SetExtensionDictionary(poly, acTrans, RoomDictionaryKeys.ResultKeys, extDict);
								tva = null;
								found = true;
								break;
							}
							catch (System.Exception)
							{
								ErrorArgs.ErrorMessage = string.Format("WriteResultsByRef - cannot write room {0}.", room.UniqueId);
								ErrorArgs.Entity = room;
								ErrorArgs.OperationMode = OperationMode.Write;
								OnErrorOccured(this, ErrorArgs);
								continue;
							}
						}
						tva = null;
					}
				}
			}

			if (!found)
			{
				ErrorArgs.ErrorMessage = string.Format("WriteResultsByRef - cannot find room {0}.", room.UniqueId);
				ErrorArgs.Entity = room;
				ErrorArgs.OperationMode = OperationMode.Write;
				OnErrorOccured(this, ErrorArgs);
			}


		}

		/// <summary>
		/// Writes results to the polyline named by acId, but only when its XData still carries this
		/// room's building, floor and name. When the names differ, nothing is written and no error
		/// is raised. Success raises EntityAdded with the room name.
		/// </summary>
		private void WriteResultsByObjectId(Room room, CalculationType calcType, Regulations regulation, Dictionary<string, object> extDict, Transaction acTrans, ObjectId acId)
		{
			extDict.Clear();

			var poly = acTrans.GetObject(acId, OpenMode.ForWrite, false, true) as Polyline;

			if (poly == null)
			{
				ErrorArgs.ErrorMessage = string.Format("WriteResultByObjectId - room {0} polyline is not valid", room.UniqueId);
				ErrorArgs.Entity = room;
				ErrorArgs.OperationMode = OperationMode.Write;
				OnErrorOccured(this, ErrorArgs);
				return;
			}

			using (ResultBuffer dataRb = poly.GetXDataForApplication("BRIROLIA"))
			{
				if (dataRb == null)
				{
					return;
				}

				TypedValue[] tva = dataRb.AsArray();

				if (!string.Equals(tva[1].Value.ToString(), EntityType.Room.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					tva = null;
					return;
				}

				var buildingId = tva[2].Value.ToString();
				var floorId = tva[3].Value.ToString();
				var roomId = tva[4].Value.ToString();

				if (buildingId == room.BuildingName && floorId == room.FloorName && roomId == room.Name)
				{
					try
					{
						GetExtensionDictionary(poly, RoomDictionaryKeys.ResultKeys, acTrans, extDict, OpenMode.ForRead);
						Wrapper.WriteResults(room, poly, ref extDict, calcType, regulation);
						SetExtensionDictionary(poly, acTrans, RoomDictionaryKeys.ResultKeys, extDict);

						EntityArgs.Id = room.Name;
						OnEntityAdded(this, EntityArgs);
					}
					catch
					{
						ErrorArgs.ErrorMessage = string.Format("WriteResultByObjectId - cannot write room {0}.", room.UniqueId);
						ErrorArgs.Entity = room;
						ErrorArgs.OperationMode = OperationMode.Write;
						OnErrorOccured(this, ErrorArgs);
					}
				}
				tva = null;
			}
		}


		#region CreateMesh VSC Calculation

		/// <summary>Generates mesh for room/area</summary>
		/// <param name="length">length of the mesh grid segment</param>
		/// <param name="shiftCoord">shifting co-ordinate of mesh originating position to zero</param>
		/// <param name="loadheavydata">Whether the mesh will have heavy load data</param>
		/// <param name="offset">Offset distance inwards from the peremeter</param>
		/// <param name="useUniformGridPointsForRoom">Meshing method used- false=>smart | true=>uniform</param>
		/// <returns></returns>
		public List<Mesh> CreateMeshByID(
			Room room,
			double length,
			IConnectionDal conn,
			Point3D shiftCoord,
			bool loadheavydata,
			double offset,
			bool useUniformGridPointsForRoom)
		{
			// Builds the grid mesh of a room. The polyline is cloned, moved into its aligned
			// plane, optionally offset, gridded there, and the result is mapped back to world
			// space. Returns null after an exception, and also when every offset attempt fails;
			// the no-offset path returns an empty list when no mesh is made.
			bool startLocalTransaction = StartNewConnection(ref conn);
			Transaction tran = conn.CurrentTransaction as Transaction;

			// The shift vector is the negated shiftCoord. A shift of (100, 50, 0) gives (-100,
			// -50, 0), and the origin gives a zero vector. Only the smart-mesh path takes this
			// vector; the uniform path takes shiftCoord itself.
			var vector = shiftCoord.isEqual(Point3D.Zero)
										? new Vector3d(0, 0, 0)
										: new Vector3d(-shiftCoord.X, -shiftCoord.Y, -shiftCoord.Z);
			try
			{
				using (this.acCurDoc.LockDocument())
				{
					Polyline polyline = conn.GetObject(room.Face.Id, OpenState.Read) as Polyline;
					// All transformations are applied to the clone, so the polyline in the drawing
					// is never moved. The clone is disposed when the block ends.
					using (Polyline polyClone = (Polyline)polyline.Clone())
					{
						//Get alignment coord sys of the polyline
						var alignedCS = room.GetAlignedCoordinateSystem();
						var Origin = new Point3d(alignedCS.Origin.X, alignedCS.Origin.Y, alignedCS.Origin.Z);
						var XAxis = new Vector3d(alignedCS.XAxis.X, alignedCS.XAxis.Y, alignedCS.XAxis.Z);
						var YAxis = new Vector3d(alignedCS.YAxis.X, alignedCS.YAxis.Y, alignedCS.YAxis.Z);
						var Zaxis = new Vector3d(alignedCS.ZAxis.X, alignedCS.ZAxis.Y, alignedCS.ZAxis.Z);

						//Matrix to align the polyline with its world-in-plane for successfully creating a grid of points in its plane
						Matrix3d alignMat = Matrix3d.AlignCoordinateSystem(Origin, XAxis, YAxis, Zaxis, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

						//Inverse for returning from the aligned coordsys to world CS
						Matrix3d reAlignMat = alignMat.Inverse();

						// After this transform the clone lies in the world XY plane, where an
						// axis-aligned grid can be laid. reAlignMat maps meshes and offset curves
						// back.
						polyClone.TransformBy(alignMat);

						/**
						 * OFFSET ANALYSIS
						 * Case of offsetting : We calculate the corrected polyline before creating mesh grid
						 *
						 * */
						if (Math.Abs(offset) > 0)
						{
							List<Mesh> ret = null;
							var f = new Face(room.Face.Vertecies);
							f.Normal = Wrapper.WrapVector(polyClone.Normal);
							var ofst = offset;

							// GetOffsetCurves offsets to a side that depends on vertex order.
							// Negating the distance for counter-clockwise faces makes one sign of
							// offset move the curve the same way for either winding.
							if (!f.IsClockWise)
							{
								ofst = -ofst;
							}

							// At most three attempts are made. A fresh list replaces ret on each
							// attempt, and the loop stops as soon as one attempt yields a mesh
							// with at least one quad.
							int trial = 3;

							while (trial > 0)
							{
								DBObjectCollection offsetRet = polyClone.GetOffsetCurves(ofst);
								if (offsetRet.Count > 0)
								{
									ret = new List<Mesh>();
									foreach (DBObject obj in offsetRet)
									{
										var offsetPoly = (Polyline)obj;

										Mesh ms;
										if (useUniformGridPointsForRoom)
										{
											ms = GetUniformMeshForPolyline(offsetPoly, length, shiftCoord, alignedCS);
										}
										else
										{
											// The smart mesh is built from the offset curve still
											// in the aligned plane. GetMeshForObject receives
											// reAlignMat to return its results to world space.
											ms = GetMeshForObject(obj, length, vector, loadheavydata, excludedOrientations: null, acTrans: tran, matrix: new MatrixRef(reAlignMat));

										}
										// A loop holding no grid point (a nook the offset cuts off) gives the uniform grid an empty
										// mesh: like a faceted loop with no faces (null), it is left out, as a room needs cells.
										if (ms != null && ms.Quads.HasElement())
										{
											// The offset curve is moved back to world space before
											// it is wrapped as the mesh boundary.
											offsetPoly.TransformBy(reAlignMat);
											ms.Boundary = Wrapper.WrapFace(offsetPoly);
											ret.Add(ms);
										}

										// Every offset curve is disposed here, whether its mesh
										// was kept or not; only the wrapped copy survives.
										obj.Dispose();
									}
								}

								if (ret.HasElement())
									break;

								trial--;

								// Each failed attempt moves the distance 0.01 toward zero and
								// rounds it to five decimals. For a clockwise face and offset 0.5
								// the tries are 0.5, 0.49 and 0.48. For a counter-clockwise face
								// ofst runs -0.5, -0.49, -0.48, and newOfst flips the sign back so
								// the log shows 0.49.
								ofst += ofst > 0 ? -0.01 : 0.01;
								ofst = BridaNex.Helper.Round(ofst, 5);

								var newOfst = f.IsClockWise ? ofst : ofst * -1;
								Logger.Log($"{room.UniqueId} could not be offset with {offset}. So trying with {newOfst}");
							}

							return ret;
						}

						/**
						 * NO OFFSET ANALYSIS
						 * Case of no offsetting : We don't calculate a corrected polyline at all and directly create the mesh grid 
						 * */

						Mesh mesh;
						if (useUniformGridPointsForRoom)
						{
							mesh = GetUniformMeshForPolyline(polyClone, length, shiftCoord, alignedCS);
						}
						else
						{
							// Without an offset, the aligned clone is gridded directly. Its
							// boundary is the original world-space polyline, not the clone.
							mesh = GetMeshForObject(polyClone, length, vector, loadheavydata, excludedOrientations: null, acTrans: tran, matrix: new MatrixRef(reAlignMat));
						}

						// The boundary is set only when a mesh was created.
						if (mesh != null)
							mesh.Boundary = Wrapper.WrapFace(polyline);

						return mesh != null ? new List<Mesh>() { mesh } : new List<Mesh>();
					}
				}
			}
			catch (System.Exception ex)
			{
				OnErrorOccured(ex);
				return null;
			}
			finally
			{
				if (startLocalTransaction)
				{
					EndNewConnection(conn);
				}
			}
		}

		public Face GetRoomOffsetFace(Room room, double offsetFromWall)
		{
			return room.Face;
		}

		/// <summary>
		/// Places a result image over the room's offset face and clips it to that face. A
		/// RasterImageDef is reused, or created and loaded, and a new RasterImage is added to model
		/// space. Returns the new image's ID, or null if there is no transaction or anything
		/// throws.
		/// </summary>
		public ID InsertAndCropImage(Room room, CoordinateSystem roomCS, string resultImagePath, double transparency, IConnectionDal conn)
		{
			bool startLocalTransaction = false;
			ID ret = null;
			ObjectId imageDefId;
			RasterImageDef imageDef = null;
			bool imageLoadNeeded = false;
			try
			{
				using (acCurDoc.LockDocument())
				{

					startLocalTransaction = StartNewConnection(ref conn);
					Transaction acTrans = conn.CurrentTransaction as Transaction;

					if (acTrans == null)
					{
						return ret;
					}

					ObjectId imageDictId = RasterImageDef.GetImageDictionary(acCurDb);

					if (imageDictId.IsNull)
					{
						// The drawing's image dictionary is created on first use.
						imageDictId = RasterImageDef.CreateImageDictionary(acCurDb);
					}

					DBDictionary imageDict = acTrans.GetObject(imageDictId, OpenMode.ForRead) as DBDictionary;
					var offsetFace = room.OffsetFace;
					var originalPath = resultImagePath;
					var fileName = Path.GetFileNameWithoutExtension(resultImagePath);

					// Definitions are keyed by file name without extension. Two images with the
					// same base name, from different folders or with different extensions,
					// therefore share one definition and show the first file.
					if (imageDict != null && imageDict.Contains(fileName))
					{
						imageDefId = imageDict.GetAt(fileName);
						imageDef = acTrans.GetObject(imageDefId, OpenMode.ForWrite) as RasterImageDef;
					}
					else
					{
						//Use relative paths if parent is of allowable length
						//Otherwise simply use original absolute path
						if (!String.IsNullOrWhiteSpace(DocumentFilePath) && DocumentFilePath.Length < 230)
						{
							// The definition path is made relative to the drawing's folder only
							// when the drawing path is set and shorter than 230 characters. A
							// relative result that differs from the original path gets a ".\"
							// prefix if it lacks one.
							resultImagePath = Helper.GetRelativePath(Path.GetDirectoryName(DocumentFilePath), resultImagePath);
							if (resultImagePath != originalPath && !resultImagePath.StartsWith(@".\"))
								resultImagePath = @".\" + resultImagePath;
						}
						imageDef = new RasterImageDef();
						imageLoadNeeded = true;

						try
						{
							imageDef.SourceFileName = resultImagePath;
						}
						catch (System.Exception)
						{
							// If the relative path is rejected by the setter, the absolute path is
							// stored instead.
							imageDef.SourceFileName = originalPath;
						}

						imageDef.Load();
						imageDict.UpgradeOpen();
						// The new definition is loaded, entered into the dictionary under the base
						// file name, and registered with the transaction.
						imageDefId = imageDict.SetAt(fileName, imageDef);
						acTrans.AddNewlyCreatedDBObject(imageDef, true);
					}

					RasterImage rasterImg = new RasterImage();
					rasterImg.ImageDefId = imageDefId;
					rasterImg.Layer = room.OffsetFace.LayerName;
					//Set the origin of room
					Point3d RoomOrigin = Point3d.Origin;
					Vector3d offsetXAxis, offsetYAxis;

					//Get coordinate system of room
					//Room should already be lsn aligned before image is inserted
					if (offsetFace.Transformation != null)
					{
						//If null then assume room is already moved
						if (roomCS == null)
						{
							roomCS = offsetFace.CoordinateSystem;
						}

						// The offset face is cloned so that ToLocal does not change the room's own
						// face. Its bounding box is then measured along the room's local axes.
						var newOffsetFace = BridaNex.Helper.CloneObject(offsetFace);
						newOffsetFace.ToLocal(roomCS);
						newOffsetFace.CalculateBoundingBox();

						var boundingBoxDims = newOffsetFace.BoundingBox.TopRight - newOffsetFace.BoundingBox.BottomLeft;

						// The local bottom-left corner is mapped back to world space. The
						// working-plane height is added to its world Z, so a corner at (10, 20, 3)
						// with height 0.85 gives an image origin of (10, 20, 3.85).
						var originPt = newOffsetFace.BoundingBox.BottomLeft.ToWorld(roomCS);

						var height = 0.0;
						// The height comes from the working plane for the current calculation
						// type. If that type has none, ROLDF uses the ROL height, an amenity
						// (a sloped one: it has no working planes) its own calculation height and
						// other types the DD height, and these keys must exist or the lookup
						// throws.
						if (room.WorkingPlaneHeights.ContainsKey(room.CalculationType))
						{
							height += room.WorkingPlaneHeights[room.CalculationType];
						}
						else
						{
							if (room.CalculationType == CalculationType.ROLDF)
							{
								height += room.WorkingPlaneHeights[CalculationType.ROL];
							}
							else if (room is Amenity)
							{
								// An amenity's height is taken relative to the Z of its first face
								// vertex. When the calculation type is None and has no working
								// plane, the height stays 0.
								height += room.CalculationHeight - room.Face.Vertecies[0].Z;
							}
							else if (room.CalculationType != CalculationType.None)
							{
								height += room.WorkingPlaneHeights[CalculationType.DD];
							}
						}

						RoomOrigin = new Point3d(originPt.X, originPt.Y, originPt.Z + height);

						// The room axes are scaled by the box size. The orientation vectors
						// therefore carry the image's full width and height, so the image spans
						// the box exactly.
						var xAxis = roomCS.XAxis.Multiply(boundingBoxDims.X);
						var yAxis = roomCS.YAxis.Multiply(boundingBoxDims.Y);

						offsetXAxis = new Vector3d(xAxis.X, xAxis.Y, xAxis.Z);
						offsetYAxis = new Vector3d(yAxis.X, yAxis.Y, yAxis.Z);

					}
					else
					{
						var boundingBoxDims = offsetFace.BoundingBox.TopRight - offsetFace.BoundingBox.BottomLeft;

						// A face with no transformation uses its world-space bounding box
						// directly. CalculationHeight is taken as an absolute Z, not added to the
						// face's elevation.
						RoomOrigin = new Point3d(offsetFace.BoundingBox.BottomLeft.X, offsetFace.BoundingBox.BottomLeft.Y, room.CalculationHeight);
						offsetXAxis = Vector3d.XAxis.MultiplyBy(boundingBoxDims.X);
						offsetYAxis = Vector3d.YAxis.MultiplyBy(boundingBoxDims.Y);
					}

					rasterImg.Orientation = new CoordinateSystem3d(RoomOrigin, offsetXAxis, offsetYAxis);

					rasterImg.ImageTransparency = false;
					rasterImg.ShowImage = true;

					//Add image
					BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
					BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
					ret = Wrapper.WrapId(acBlkTblRec.AppendEntity(rasterImg));
					acTrans.AddNewlyCreatedDBObject(rasterImg, true);
					// The image is appended to model space and registered first; reactors are then
					// enabled and the definition is associated, which links the image to its
					// definition.
					RasterImage.EnableReactors(true);
					rasterImg.AssociateRasterDef(imageDef);

					//Clip room image to room boundaries. must be performed after image has been opened so origin and orientation are still set
					var mtxPixToModel = rasterImg.PixelToModelTransform.Inverse();
					Point2dCollection ptsCollection = new Point2dCollection();

					//Convert points to image pixel space
					foreach (var pt in offsetFace.Vertecies)
					{
						Point3d ptC = new Point3d(pt.X, pt.Y, pt.Z);
						ptC = mtxPixToModel * ptC;
						ptsCollection.Add(new Point2d(ptC.X, ptC.Y));
					}
					// The clip polygon is closed by repeating the first point when the face's
					// vertex list does not already end on it.
					if (ptsCollection[0] != ptsCollection[ptsCollection.Count - 1])
						ptsCollection.Add(ptsCollection[0]);

					rasterImg.SetClipBoundary(ClipBoundaryType.Poly, ptsCollection);
					rasterImg.IsClipped = true;
				}
			}
			catch (System.Exception ex)
			{
				OnErrorOccured(ex);
				return null;
			}
			finally
			{
				// The definition is disposed only when this call created it. A definition taken
				// from the dictionary is left to its transaction.
				if (imageLoadNeeded && imageDef != null)
					imageDef.Dispose();

				if (startLocalTransaction)
				{
					EndNewConnection(conn);
				}
			}

			return ret;
		}

		#endregion

		#region Normal Grid point Generation

		/// <summary>
		/// Generates a grid of points for a specified polyline based on given uniform spacing.
		/// All points lie within the polyline boundary.
		/// This is utilised for grid points generation for display.
		/// </summary>
		/// <param name="polyline"></param>
		/// <param name="spacing"></param>
		/// <returns></returns>
		protected Mesh GetUniformMeshForPolyline(Polyline polyline, double spacing, Point3D shiftCoord, CoordinateSystem coordSys)
		{
			//Wrap the polyline as a face
			Face fc = Wrapper.WrapFace(polyline);
			//Force close if required and check for clockwise vertex arrangement
			fc.JoinEnds();
			// Joining the ends and making the face clockwise lets IsWithin work on a closed ring
			// of known winding.
			fc.MakeClockWise();

			//Spacing factor to divide grid
			var halfGridSpacing = spacing / 2;

			//Get Bounding Box of the polyline
			var boundRight = fc.BoundingBox.TopRight.X;
			// The grid is laid on the bounding box of the polyline as passed in. In CreateMeshByID
			// that polyline is already in its aligned plane, so the box runs along the room's own
			// axes.
			var boundTop = fc.BoundingBox.TopRight.Y;
			var boundLeft = fc.BoundingBox.BottomLeft.X;
			var boundBottom = fc.BoundingBox.BottomLeft.Y;

			//shift 
			boundLeft += halfGridSpacing;

			//Gather all the x-row and y-row values from the bounding box with the 'spacing' factor in between 
			List<double> yBounds = new List<double>();
			List<double> xBounds = new List<double>();

			double i;
			// Cell centres start half a spacing in from the bottom-left and stop once they come
			// within Tolerance of the top or right edge. Example: x from 0 to 5 with spacing 2
			// gives centres 1 and 3, because 5 is not below 5 minus Tolerance. The cells then
			// cover 0 to 4 and the last strip gets no cell.
			for (i = boundBottom + halfGridSpacing; i < boundTop - DrasaVan.DataAccessLayer.Framework.Entity.Tolerance; i += spacing)
			{
				yBounds.Add(Math.Min(i, boundTop));
			}

			for (i = boundLeft; i < boundRight - DrasaVan.DataAccessLayer.Framework.Entity.Tolerance; i += spacing)
			{
				xBounds.Add(Math.Min(i, boundRight));
			}


			//Loop through all x and y values and create a grid-point for each possibility 
			//Check for its existence within the polyline before enlisting it
			Mesh mesh = new Mesh();
			// The comparer lets neighbouring cells share corner vertices. Keys are the final
			// world-space points, so two corners merge only when they match after the transform
			// and shift.
			Dictionary<Point3D, int> vertexIndexes = new Dictionary<Point3D, int>(new Point3DEqualityComparer());
			foreach (double y in yBounds)
			{
				foreach (double x in xBounds)
				{
					var test = new Point3D(x, y, 0);

					// A cell is created only when its centre lies inside the face. A cell whose
					// centre is inside may still reach past the boundary; only its top and right
					// edges are clamped to the bounding box.
					if (fc.IsWithin(test))
					{
						//Create a point mesh from the point using it as center
						//This is done to represent the grid as a mesh during export into daylight file.
						//Mesh represent the whole plane in the case of VSC | Grid of points represent only the points in case of Daylight
						Quad quad = new Quad(new int[4]);
						var x_left = x - halfGridSpacing;
						var x_right = Math.Min(x + halfGridSpacing, boundRight);
						var y_bottom = y - halfGridSpacing;
						var y_top = Math.Min(y + halfGridSpacing, boundTop);

						var pointA = new Point3D(x_left, y_bottom, 0);
						var pointB = new Point3D(x_right, y_bottom, 0);
						var pointC = new Point3D(x_left, y_top, 0);
						var pointD = new Point3D(x_right, y_top, 0);

						// The corners are taken bottom-left, bottom-right, top-right, top-left,
						// which is counter-clockwise in the aligned plane. That order sets the
						// direction of the quad's computed normal.
						var TopLeftBottomRight = new List<Point3D> { pointA, pointB, pointD, pointC };

						for (int index = 0; index < TopLeftBottomRight.Count; index++)
						{
							var pointTBLR = TopLeftBottomRight[index];

							// Each corner is first taken back to world space through coordSys and
							// then shifted by shiftCoord, in that order. The cell centre below
							// goes through the same two steps.
							if (coordSys != null)
							{
								pointTBLR = pointTBLR.ToWorld(coordSys);
							}

							if (!shiftCoord.Equal(Point3D.Zero))
							{
								pointTBLR.TransferFrom(shiftCoord);
							}

							if (!vertexIndexes.ContainsKey(pointTBLR))
							{
								mesh.Vertices.Add(new Vertex(pointTBLR));
								vertexIndexes[pointTBLR] = mesh.Vertices.Count - 1;
							}

							quad.VertexIndices[index] = vertexIndexes[pointTBLR];
							quad.Face.Vertecies.Add(pointTBLR);
						}

						//Set Quad's original center grid point
						if (coordSys != null)
						{
							test = test.ToWorld(coordSys);
						}

						if (!shiftCoord.Equal(Point3D.Zero))
						{
							test.TransferFrom(shiftCoord);
						}

						quad.Face.CalcNormal();
						quad.Face.Centre = test;

						//Normal is caluclated for the entire mesh
						//Magnitude is factored in
						var normal = quad.Face.Normal.ToLightVector();
						for (int index = 0; index < 4; index++)
						{
							mesh.Vertices[quad.VertexIndices[index]].Normal += normal;
						}

						mesh.Quads.Add(quad);
					}
				}
			}


			//Normalize all the normals in the collected vertices
			for (int index = 0; index < mesh.Vertices.Count; index++)
			{
				// Each vertex normal is the sum of the normals of the quads that share it.
				// Normalizing turns it into an average direction.
				mesh.Vertices[index].Normal.Normalize();
			}


			// The boundary set here is in aligned coordinates. CreateMeshByID replaces it with a
			// world-space boundary.
			mesh.Boundary = fc;
			mesh.SurfaceArea = polyline.Area;
			// Every quad gets an equal share of the polyline's area, whatever its real size. An
			// area of 20 with 5 quads gives 4 each. With no quads the division yields a non-finite
			// double that no quad receives, and CreateMeshByID drops such a mesh in its offset
			// path.
			var individualArea = mesh.SurfaceArea / mesh.Quads.Count;

			foreach (var quad in mesh.Quads)
			{
				quad.Face.Area = individualArea;
			}

			return mesh;
		}
		#endregion

		/// <summary>
		/// Returns the first lightweight polyline whose XData carries the room type and exactly
		/// these three names, compared case-sensitively. It is opened for write in the caller's
		/// transaction. A polyline that throws is reported and skipped; null means no match.
		/// </summary>
		private Polyline SelectPolyBy(Transaction acTrans, string buildingId, string floorId, string roomId)
		{
			var ids = SelectEntitiesBy(ACADENTITY.LWPOLYLINE, acTrans);

			foreach (var id in ids)
			{
				try
				{
					if (id.IsNull || id.IsErased || !id.IsValid)
					{
						continue;
					}

					var poly = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Polyline;

					if (poly == null)
					{
						continue;
					}

					using (ResultBuffer dataRb = poly.GetXDataForApplication("BRIROLIA"))
					{
						if (dataRb == null)
							continue;

						TypedValue[] tva = dataRb.AsArray();

						if (string.Equals(tva[1].Value.ToString(), EntityType.Room.ToString(), StringComparison.OrdinalIgnoreCase) && tva[2].Value.ToString() == buildingId
							&& tva[3].Value.ToString() == floorId && tva[4].Value.ToString() == roomId)
						{
							tva = null;
							return poly;
						}

						tva = null;
					}
				}
				catch (System.Exception ex)
				{
					OnErrorOccured(ex);
				}
			}
			return null;
		}

		/// <summary>
		/// Wraps the room pairs found among the given object ids. Texts are loaded through
		/// AcadTextDal only when loadTexts is set and the room has text ids. A failing id is
		/// reported and left out of the list.
		/// </summary>
		private List<Room> SelectRoomsFromSelectionIDs(ObjectId[] ids, bool loadAttachedData, bool loadTexts)
		{
			var ret = new List<Room>();
			AcadTextDal textDAL = new AcadTextDal();

			var keys = loadAttachedData ? RoomDictionaryKeys.AllRoomKeys : RoomDictionaryKeys.LightWeightKeys;

			foreach (var pair in GetPolylinesExtDictionary(EntityType.Room, keys, true, "", ids))
			{
				try
				{
					Polyline poly = pair.Key;
					Dictionary<string, object> extDict = pair.Value;

					Room room = Wrapper.Wrap(extDict, poly) as Room;

					if (loadTexts && room.TextsId.HasElement())
					{
						textDAL.SelectEntityTexts(room, null);
					}

					ret.Add(room);
				}
				catch (System.Exception ex)
				{
					OnErrorOccured(ex);
				}
			}
			return ret;
		}

		/// <summary>
		/// Only the first pair returned for the single id is used. Null results when no pair comes
		/// back or wrapping throws.
		/// </summary>
		private Room SelectRoomFromSelectionID(ObjectId id, bool loadAttachedData, bool loadTexts)
		{
			var textDAL = new AcadTextDal();

			var keys = loadAttachedData ? RoomDictionaryKeys.AllRoomKeys : RoomDictionaryKeys.LightWeightKeys;
			var polys = GetPolylinesExtDictionary(EntityType.Room, keys, false, "", new[] { id });

			if (polys.HasNoElement())
				return null;

			try
			{
				var val = polys.First();
				Polyline poly = val.Key;
				Dictionary<string, object> extDict = val.Value;

				Room room = Wrapper.Wrap(extDict, poly) as Room;

				if (loadTexts && room.TextsId.HasElement())
				{
					textDAL.SelectEntityTexts(room, null);
				}

				extDict.Clear();

				return room;
			}
			catch (System.Exception ex)
			{
				OnErrorOccured(ex);
			}

			return null;
		}

		/// <summary>
		/// Replaces the AttachedWindowsHandle Xrecord with one string per window, in r.Windows
		/// order. A window without a face id is stored as "FFFFFFFF", the hex of -1, so list
		/// positions still match the room's windows. A null r.Windows throws, and Insert then
		/// returns false.
		/// </summary>
		private void InsertAttachedWindows(Room r, Polyline poly, Transaction acTrans)
		{
			if (poly.ExtensionDictionary.IsNull)
			{
				poly.CreateExtensionDictionary();
			}

			ObjectId extDictId = poly.ExtensionDictionary;
			using (var extDict = acTrans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary)
			{
				if (extDict.Contains(RoomDictionaryKeys.AttachedWindowsHandle))
				{
					extDict.Remove(RoomDictionaryKeys.AttachedWindowsHandle);
				}

				using (Xrecord rec = new Xrecord())
				{
					using (ResultBuffer resBuff = new ResultBuffer())
					{
						foreach (var window in r.Windows)
						{
							if (window.Face.Id != null)
							{
								resBuff.Add(new TypedValue(1000, window.Face.Id.HandleId));
							}
							else
							{
								resBuff.Add(new TypedValue(1000, ((Int32)(-1)).ToString("X")));
							}
						}
						rec.Data = resBuff;
					}
					extDict.SetAt(RoomDictionaryKeys.AttachedWindowsHandle, rec);
					acTrans.AddNewlyCreatedDBObject(rec, true);
				}
			}
		}

		private void InsertPreAreaValues(Room r, Polyline poly, Transaction acTrans)
		{
			if (poly.ExtensionDictionary.IsNull)
			{
				poly.CreateExtensionDictionary();
			}

			ObjectId extDictId = poly.ExtensionDictionary;

			using (var extDict = acTrans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary)
			{
				if (extDict.Contains(RoomDictionaryKeys.PreAreaValues))
				{
					extDict.Remove(RoomDictionaryKeys.PreAreaValues);
				}

				using (Xrecord rec = new Xrecord())
				{
					using (ResultBuffer resBuff = new ResultBuffer())
					{

						// The room object itself gets ROL and DD entries of two zeros when they
						// are missing. The record below then always holds four reals: ROL[0],
						// ROL[1], DD[0], DD[1].
						if (r.PreLitAreas == null)
						{
							r.PreLitAreas = new Dictionary<CalculationType, DoubleArrayWrapper>();
						}
						if (!r.PreLitAreas.ContainsKey(CalculationType.ROL))
						{
							r.PreLitAreas.Add(CalculationType.ROL, new DoubleArrayWrapper(new double[2]));
						}
						if (!r.PreLitAreas.ContainsKey(CalculationType.DD))
						{
							r.PreLitAreas.Add(CalculationType.DD, new DoubleArrayWrapper(new double[2]));
						}

						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.PreLitAreas[CalculationType.ROL].Result[0]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.PreLitAreas[CalculationType.ROL].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.PreLitAreas[CalculationType.DD].Result[0]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.PreLitAreas[CalculationType.DD].Result[1]));

						rec.Data = resBuff;
					}
					extDict.SetAt(RoomDictionaryKeys.PreAreaValues, rec);
					acTrans.AddNewlyCreatedDBObject(rec, true);
				}
			}
		}

		private void InsertAreaValues(Room r, Polyline poly, Transaction acTrans)
		{
			if (poly.ExtensionDictionary.IsNull)
			{
				poly.CreateExtensionDictionary();
			}

			ObjectId extDictId = poly.ExtensionDictionary;

			using (var extDict = acTrans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary)
			{
				if (extDict.Contains(RoomDictionaryKeys.AreaValues))
				{
					extDict.Remove(RoomDictionaryKeys.AreaValues);
				}

				using (Xrecord rec = new Xrecord())
				{
					using (ResultBuffer resBuff = new ResultBuffer())
					{
						// Every result collection on the room is replaced with default arrays
						// before being written. The stored record therefore describes a room with
						// no results yet, whatever the room held before.
						r.LitAreas = new Dictionary<CalculationType, DoubleArrayWrapper>
							{
								{ CalculationType.ROL, RoomResultSizeKey.GetDefaultArray(2) },
								{ CalculationType.DD, RoomResultSizeKey.GetDefaultArray(2) },
								{ CalculationType.View, RoomResultSizeKey.GetDefaultArray(21) },
								{ CalculationType.SE, RoomResultSizeKey.GetDefaultArray(2) },
								{ CalculationType.DF, RoomResultSizeKey.GetDefaultArray(10) },
								{ CalculationType.SDA, RoomResultSizeKey.GetDefaultArray(8) },
								{ CalculationType.ASE, RoomResultSizeKey.GetDefaultArray(2) },
								{ CalculationType.UDI, RoomResultSizeKey.GetDefaultArray(4) },
								{ CalculationType.PointInTime, RoomResultSizeKey.GetDefaultArray(2) },
								{ CalculationType.SGA, RoomResultSizeKey.GetDefaultArray(12) },
							};

						r.AverageDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>()
							{
								{ Regulations.BREEAM, new DoubleArrayWrapper(new[] {-1.0, -1.0, -1.0})},
								{ Regulations.EN17037, new DoubleArrayWrapper(new[] {-1.0, -1.0, -1.0})},
								{ Regulations.BS_EN17037, new DoubleArrayWrapper(new[] {-1.0, -1.0, -1.0})},
							};
						r.MinDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>()
							{
								{ Regulations.BREEAM, new DoubleArrayWrapper(new[] {-1.0, -1.0})},
								{ Regulations.EN17037, new DoubleArrayWrapper(new[] {-1.0, -1.0})},
								{ Regulations.BS_EN17037, new DoubleArrayWrapper(new[] {-1.0, -1.0})},
							};
						r.MaxDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>()
							{
								{ Regulations.BREEAM, new DoubleArrayWrapper(new[] {-1.0, -1.0})},
							};
						r.SunlightSummer = new[] { -1F, -1F };
						r.SunlightWinter = new[] { -1F, -1F };
						r.DaylightAutonomyResults = new[] { -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0, -1.0 };

						// The record is written in a fixed order of 77 entries: 63 reals and 14
						// empty strings. The arrays above are sized so that every index read here
						// exists, for example SDA index 5 in an 8-slot array and DF index 8 in a
						// 10-slot array.
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.ROL].Result[0]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.ROL].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DD].Result[0]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DD].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.SunlightSummer[0]));//SUMMER
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.SunlightSummer[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.SunlightWinter[0]));//WINTER
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.SunlightWinter[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DF].Result[0]));//Autonomy
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DF].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AverageDaylightFactor[Regulations.BREEAM].Result[0]));//Non Domestic
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AverageDaylightFactor[Regulations.BREEAM].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.SDA].Result[0]));//NATURAL LIGHTING
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.SDA].Result[3]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.MinDaylightFactor[Regulations.BREEAM].Result[0]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.MinDaylightFactor[Regulations.BREEAM].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[0]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.ASE].Result[0]));//GLARE SUN
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.ASE].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[2]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[3]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[6]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[7]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.SDA].Result[1]));//ARTIFICIAL LIGHTING
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.SDA].Result[2]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[4]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[5]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.SE].Result[0]));//DAYLIGHT
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.SE].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.SDA].Result[4]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[8]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[9]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.SDA].Result[5]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[10]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[11]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.PointInTime].Result[0]));//NATURAL SKYLIGHT
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.PointInTime].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DF].Result[2]));//AVG_DA
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DF].Result[3]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AverageDaylightFactor[Regulations.EN17037].Result[0]));//Average Daylight Factor
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AverageDaylightFactor[Regulations.EN17037].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.MinDaylightFactor[Regulations.EN17037].Result[0]));//Min Daylight Factor
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.MinDaylightFactor[Regulations.EN17037].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DF].Result[4]));//UDI
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DF].Result[5]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AverageDaylightFactor[Regulations.BS_EN17037].Result[0]));//AVG DAYLIGHT FACTOR
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AverageDaylightFactor[Regulations.BS_EN17037].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.MinDaylightFactor[Regulations.BS_EN17037].Result[0]));//Min Daylight Factor
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.MinDaylightFactor[Regulations.BS_EN17037].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ""));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DF].Result[6]));//CDA300
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DF].Result[7]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.LitAreas[CalculationType.DF].Result[8]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AverageDaylightFactor[Regulations.BS_EN17037].Result[2]));//AVG DAYLIGHT FACTOR
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AverageDaylightFactor[Regulations.EN17037].Result[2]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.MaxDaylightFactor[Regulations.BREEAM].Result[0]));//MAX DAYLIGHT FACTOR
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.MaxDaylightFactor[Regulations.BREEAM].Result[1]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[12]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[13]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[14]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[15]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[16]));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.DaylightAutonomyResults[17]));

						rec.Data = resBuff;
					}
					extDict.SetAt(RoomDictionaryKeys.AreaValues, rec);
					acTrans.AddNewlyCreatedDBObject(rec, true);
				}
			}
		}

		/// <summary>
		/// Replaces the UCSVectors Xrecord with eight values: six zero reals, the room's GeoAspect
		/// as a 32-bit integer, and a final false flag.
		/// </summary>
		private void InsertUCSVectorsValues(Room r, Polyline poly, Transaction acTrans)
		{
			if (poly.ExtensionDictionary.IsNull)
			{
				poly.CreateExtensionDictionary();
			}
			ObjectId extDictId = poly.ExtensionDictionary;
			using (var extDict = acTrans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary)
			{

				if (extDict.Contains(RoomDictionaryKeys.UCSVectors))
				{
					extDict.Remove(RoomDictionaryKeys.UCSVectors);
				}

				using (Xrecord rec = new Xrecord())
				{
					using (ResultBuffer resBuff = new ResultBuffer())
					{
						//Repurposing to be used to store recalculation history
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));//VSS
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));//WSS
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));//VSC
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));//WSC
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));//TP
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));//DY

						//Store the geo-metric aspect of room
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataInteger32, r.GeoAspect));

						//Last element holds a bool to check if the polyline has been corrected for grid recalculation
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataInteger32, false));

						rec.Data = resBuff;
					}
					extDict.SetAt(RoomDictionaryKeys.UCSVectors, rec);
					acTrans.AddNewlyCreatedDBObject(rec, true);
				}
			}
		}

		/// <summary>
		/// Writes three reals, A, B and C, per entry of r.TriangleValues, so the record holds three
		/// times as many values as there are entries. A null TriangleValues throws.
		/// </summary>
		private void InsertTriangleValues(Room r, Polyline poly, Transaction acTrans)
		{
			if (poly.ExtensionDictionary.IsNull)
			{
				poly.CreateExtensionDictionary();
			}
			ObjectId extDictId = poly.ExtensionDictionary;
			var extDict = acTrans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary;

			if (extDict.Contains(RoomDictionaryKeys.TrigValues))
			{
				extDict.Remove(RoomDictionaryKeys.TrigValues);
			}

			using (Xrecord rec = new Xrecord())
			{
				using (ResultBuffer resBuff = new ResultBuffer())
				{
					foreach (var point in r.TriangleValues)
					{
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, point.A));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, point.B));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, point.C));
					}
					rec.Data = resBuff;
				}
				extDict.SetAt(RoomDictionaryKeys.TrigValues, rec);
				acTrans.AddNewlyCreatedDBObject(rec, true);
			}
		}

		/// <summary>
		/// Stores each perimeter grid point as an X, Y pair; Z is not kept. The record holds twice
		/// as many reals as there are points.
		/// </summary>
		private void InsertPolyValues(Room r, Polyline poly, Transaction acTrans)
		{
			if (poly.ExtensionDictionary.IsNull)
			{
				poly.CreateExtensionDictionary();
			}
			ObjectId extDictId = poly.ExtensionDictionary;
			var extDict = acTrans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary;

			if (extDict.Contains(RoomDictionaryKeys.PolyValues))
			{
				extDict.Remove(RoomDictionaryKeys.PolyValues);
			}

			using (Xrecord rec = new Xrecord())
			{
				using (ResultBuffer resBuff = new ResultBuffer())
				{
					foreach (var point in r.PerimeterGridPoints)
					{
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, point.Point.X));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, point.Point.Y));
					}
					rec.Data = resBuff;
				}
				extDict.SetAt(RoomDictionaryKeys.PolyValues, rec);
				acTrans.AddNewlyCreatedDBObject(rec, true);
			}
		}

		/// <summary>
		/// Stores the room's area grid points as X, Y pairs, the same layout as the perimeter
		/// record.
		/// </summary>
		private void InsertPolyGridValues(Room r, Polyline poly, Transaction acTrans)
		{
			if (poly.ExtensionDictionary.IsNull)
			{
				poly.CreateExtensionDictionary();
			}
			ObjectId extDictId = poly.ExtensionDictionary;
			var extDict = acTrans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary;

			if (extDict.Contains(RoomDictionaryKeys.PolyGridValues))
			{
				extDict.Remove(RoomDictionaryKeys.PolyGridValues);
			}

			using (Xrecord rec = new Xrecord())
			{
				using (ResultBuffer resBuff = new ResultBuffer())
				{
					foreach (var point in r.AreaGridPoints)
					{
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, point.Point.X));
						resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, point.Point.Y));
					}
					rec.Data = resBuff;
				}
				extDict.SetAt(RoomDictionaryKeys.PolyGridValues, rec);
				acTrans.AddNewlyCreatedDBObject(rec, true);
			}
		}

		/// <summary>
		/// The order sets the slot indexes that readers use. Slot 1 is the type and slots 2 to 4
		/// are building, floor and room name, so new fields must only be added at the end. The
		/// WorkingPlaneHeights entries for ROL, DD and View (slots 15, 17, 26, as WrapRoom reads them) must exist, or the lookup
		/// throws.
		/// </summary>
		private void InsertXData(Room r, Polyline poly)
		{
			using (ResultBuffer resBuff = new ResultBuffer())
			{
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "BRIROLIA"));
				// "ROOM" is written in upper case; every reader here compares the type slot
				// without regard to case.
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ROOM"));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, r.BuildingName));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, r.FloorName));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, r.Name));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.GridSpacing));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.CeilingHeight));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AvgSurfaceReflectance));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, r.RoomType));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.RequiredADF));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.OverideSurfArea));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.SurfaceArea));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.VSCUsed));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.BelowWPFactor));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.SplitWindowCalc));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.WorkingPlaneHeights[CalculationType.ROL]));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, r.PropertyType));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.WorkingPlaneHeights[CalculationType.DD]));
				// Slot 18 holds the string from Helper.GetFileVersion, and slot 19 the room
				// description.
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, Helper.GetFileVersion()));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, r.Description));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.RetainContours));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.ReregisterRequired));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.CeilingReflectance));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.WallReflectance));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.FloorReflectance));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.AreaWeightedAvgReflectance));
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataReal, r.WorkingPlaneHeights[CalculationType.View]));
				// The last of the 28 slots, slot 27, holds the face information string built by
				// WrapRoom.WriteFaceInfoAtReg.
				resBuff.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, WrapRoom.WriteFaceInfoAtReg(r.Face)));

				// Assigning XData replaces everything stored under "BRIROLIA". The buffer is
				// disposed when the using block ends.
				poly.XData = resBuff;
			}
		}

		#region GRIP Actions
		/// <summary>
		/// Drag fills all three outputs from DrageEntity. When no participants come back, all three
		/// stay null. Dragged rooms are reloaded with their attached data but without texts.
		/// </summary>
		public void Drag(out List<Room> rooms, out Point3D from, out Point3D to)
		{
			to = null;
			from = null;
			rooms = null;

			Point3d toPt = Point3d.Origin;
			Point3d fromPt = Point3d.Origin;
			ObjectId[] participants = null;

			DrageEntity(out participants, out fromPt, out toPt);

			if (participants == null)
				return;

			to = new Point3D(toPt.X, toPt.Y, toPt.Z);
			from = new Point3D(fromPt.X, fromPt.Y, fromPt.Z);
			rooms = SelectRoomsFromSelectionIDs(participants, true, false);
		}

		public void SendCommand(string cmd)
		{
			SendCommand(new[] { cmd });
		}
		#endregion
	
		/// <summary>
		/// Returns the ids of pre-selected entities that pass the Room filter.
		/// </summary>
		public ID[] GetPreSelected()
		{
			return GetPreSelectedEntity(FilterType.Room);
		}

		/// <summary>
		/// Always throws NotSupportedException.
		/// </summary>
		public ID InsertResultImage(Face offsetFace, CoordinateSystem originalCS, string resultImagePath, IConnectionDal conn) => throw new NotSupportedException();
	}
}
