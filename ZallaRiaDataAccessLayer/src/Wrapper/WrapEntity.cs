/*
 * Maps Revit elements and their extensible-storage entities to computable entities and back.
 * Subclasses implement the abstract wrap, write, face and shared-parameter members. This base
 * class supplies the shared helpers. It stores text, solid and calculation-point ID maps in the
 * schema entity through the version handler, and each Write/Wrap pair uses the same map identifier
 * so the data round-trips. It also packs calculation info into a '#'-separated string map, builds
 * Face objects from Revit faces or edge arrays, and derives entity names. The schema is resolved
 * lazily from the guid given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Group = DrasaVan.DataAccessLayer.Framework.Group;
using Point3D = DrasaVan.DataAccessLayer.Framework.Point3D;
using Room = Autodesk.Revit.DB.Architecture.Room;
using Vector = DrasaVan.DataAccessLayer.Framework.Vector;

namespace ZallaRia.DataAccessLayer.Wrapper
{
	internal abstract class WrapEntity
	{
		/// <summary>
		/// Every ID-map read and write and every element-id conversion in this class goes through
		/// this shared handler from RevitBaseDal.
		/// </summary>
		static global::RevitVersionHandler.RevitHandlerMain RevitVersionHandler => RevitBaseDal.RevitVersionHandler;
		public string SchemaName;
		/// <summary>
		/// Looked up by guid on first read and cached. If Lookup returns null, nothing is cached,
		/// so the next read tries the lookup again. Assigning a value bypasses the lookup.
		/// </summary>
		public Schema Schema
		{
			get
			{
				if (schema == null)
				{
					schema = Schema.Lookup(guid);
				}
				return schema;
			}
			set
			{
				schema = value;
			}
		}

		public Guid Guid
		{
			get => guid;
		}

		/// <summary>
		/// Used by WrapSolidIDs and WrapCalcPointIDs to drop stored ids whose element is no longer
		/// in this document.
		/// </summary>
		protected Document document;

		#region members

		private Schema schema;
		protected Guid guid;

		#endregion

		#region methods

		//Wrap Data
		public WrapEntity(Document doc, Guid guid)
		{
			this.guid = guid;
			this.document = doc;
		}


		/// <summary>
		/// Wrap an Entity (Window, Room or Amentiy) 
		/// </summary>
		public abstract ComputableEntity Wrap(Element element, long linkedElementId, Entity schemaEntity);

		public virtual LightVector WrapTransmittance(Element winElement, Entity schemaEntity, Vector windowNormal)
		{
			return LightVector.Zero;
		}
		
		
		/// <summary>
		/// Save an Entity to Revit DB 
		/// </summary>
		public abstract void Write(ComputableEntity sellarioEntity, Element element, Entity schemaEntity);

		/// <summary>
		/// Save the Result in Revit DB
		/// </summary>
		public abstract void WriteResults(ComputableEntity sellarioEntity, Entity schemaEntity, Helper.CalculationType calcType,
			Helper.Regulations regulation);

		/// <summary>
		/// Delete the FacadePane Geometry information 
		/// </summary>
		public virtual void ClearPaneDetails(Element element, Window win)
		{
		}


		/// <summary>
		/// Wrap face from Revit DB to SELLARIO Window 
		/// </summary>
		public abstract Face WrapFace(Element element, Transform linkTransform);


		/// <summary>
		/// Save Shared Parameter Values
		/// </summary>
		public abstract bool SaveSharedParameters(Element element, ComputableEntity sellarioEntity);

		/// <summary>
		/// Load Shared Parameter Values
		/// </summary>
		public abstract void LoadSharedParameters(Element element, ComputableEntity sellarioEntity);

		#region SaveIds

		/// <summary>
		/// Entries whose id is null, or whose SessionId is not an ElementId, are left out of both
		/// the stored map and TextsId. TextsId is rebuilt only when Texts has elements; otherwise
		/// the old TextsId stays and an empty map is still passed to SetIdMap.
		/// </summary>
		public void WriteTextIDs(ComputableEntity sellarioEntity, Entity schemaEntity)
		{
			const string schemaIdentifier = "IntTextIDMap";
			var map = new Dictionary<string, object>();

			if (sellarioEntity.Texts.HasElement())
			{
				sellarioEntity.TextsId = new Dictionary<string, ID>();
				foreach (var textPair in sellarioEntity.Texts)
				{
					var id = textPair.Value.Id;
					if (id == null)
					{
						continue;
					}

					if (ID.IsDummyId(id))
					{
						// -2 is the marker that WrapTextIDs turns back into a dummy ID.
						map.Add(textPair.Key, -2);
					}
					else
					{
						if (id.SessionId == null || !(id.SessionId is ElementId textElementId)) continue;
						map.Add(textPair.Key, RevitVersionHandler.GetElementIdAsObject(textElementId));
					}
					sellarioEntity.TextsId.Add(textPair.Key, id);
					if (id.NativeObject is List<ID>)
					{
						sellarioEntity.TextsId[textPair.Key] = id;
					}
				}
			}

			RevitVersionHandler.SetIdMap(schemaIdentifier, schemaEntity, map);
		}

		/// <summary>
		/// TextsId is reset before reading, so an absent or empty stored map leaves it empty rather
		/// than stale. Unlike the solid and calc-point readers, this does not check that the
		/// element still exists in the document.
		/// </summary>
		public void WrapTextIDs(ComputableEntity sellarioEntity, Entity schemaEntity)
		{
			const string schemaIdentifier = "IntTextIDMap";
			sellarioEntity.TextsId = new Dictionary<string, ID>();

			var map = RevitVersionHandler.GetIdMap(schemaIdentifier, schemaEntity);
			if (map.HasNoElement())
			{
				return;
			}

			foreach (var idPair in map)
			{
				// && binds tighter than ||, so the marker matches whether the handler returned it
				// as an int or as a long.
				if (idPair.Value is int i && i == -2 || idPair.Value is long lng && lng == -2)
				{
					sellarioEntity.TextsId.Add(idPair.Key, new ID(ID.DummyId));
				}
				else
				{
					// Values the handler cannot turn into an ElementId come back null and are
					// skipped.
					var rvtId = RevitVersionHandler.CreateElementId(idPair.Value);
					if (rvtId == null)
					{
						continue;
					}
					sellarioEntity.TextsId.Add(idPair.Key, WrapId(rvtId));
				}
			}
		}

		/// <summary>
		/// The null-conditional skips null ids together with ids whose SessionId is not an
		/// ElementId. Only the remaining ones are stored, as the handler's object form of the id.
		/// </summary>
		public void WriteSolidIDs(ComputableEntity sellarioEntity, Entity schemaEntity)
		{
			const string schemaIdentifier = "IntSolidIDMap";
			var map = new Dictionary<string, object>();
			if (sellarioEntity.SolidId.HasElement())
			{
				foreach (var idPair in sellarioEntity.SolidId)
				{
					var id = idPair.Value;
					if (id?.SessionId == null || !(id.SessionId is ElementId shadeSolidId))
					{
						continue;
					}
					map.Add(idPair.Key, RevitVersionHandler.GetElementIdAsObject(shadeSolidId));
				}
			}

			RevitVersionHandler.SetIdMap(schemaIdentifier, schemaEntity, map);
		}

		/// <summary>
		/// A stored id is kept only if it converts and the document still has that element, so
		/// deleted solids silently disappear on reload.
		/// </summary>
		public void WrapSolidIDs(ComputableEntity sellarioEntity, Entity schemaEntity)
		{
			const string schemaIdentifier = "IntSolidIDMap";
			sellarioEntity.SolidId = new Dictionary<string, ID>();

			var map = RevitVersionHandler.GetIdMap(schemaIdentifier, schemaEntity);

			if (map.HasNoElement())
			{
				return;
			}

			foreach (var idPair in map)
			{
				var rvtId = RevitVersionHandler.CreateElementId(idPair.Value);
				if (rvtId == null || document.GetElement(rvtId) == null)
				{
					continue;
				}

				var id = WrapId(rvtId);
				sellarioEntity.SolidId.Add(idPair.Key, id);
			}
		}

		/// <summary>
		/// Same filtering as WriteSolidIDs, applied to the window's calculation-point ids under
		/// their own map identifier.
		/// </summary>
		public void WriteCalcPointIDs(Window sellarioWindow, Entity schemaEntity)
		{
			const string schemaIdentifier = "IntCalcPointIDMap";
			var map = new Dictionary<string, object>();
			if (sellarioWindow.CalcPointId.HasElement())
			{
				foreach (var idPair in sellarioWindow.CalcPointId)
				{
					var id = idPair.Value;
					if (id?.SessionId == null || !(id.SessionId is ElementId shadeSolidId))
					{
						continue;
					}

					map.Add(idPair.Key, RevitVersionHandler.GetElementIdAsObject(shadeSolidId));
				}
			}

			RevitVersionHandler.SetIdMap(schemaIdentifier, schemaEntity, map);
		}

		/// <summary>
		/// Resets CalcPointId and, like WrapSolidIDs, keeps only ids whose element still exists in
		/// the document.
		/// </summary>
		public void WrapCalcPointIDs(Window sellarioWindow, Entity schemaEntity)
		{
			const string schemaIdentifier = "IntCalcPointIDMap";
			sellarioWindow.CalcPointId = new Dictionary<string, ID>();

			var map = RevitVersionHandler.GetIdMap(schemaIdentifier, schemaEntity);
			if (map.HasNoElement())
			{
				return;
			}

			foreach (var element in map)
			{
				var rvtId = RevitVersionHandler.CreateElementId(element.Value);
				if (rvtId == null || document.GetElement(rvtId) == null)
				{
					continue;
				}

				var id = WrapId(rvtId);
				sellarioWindow.CalcPointId.Add(element.Key, id);
			}
		}

		#endregion

		#region CalculationInfo

		/// <summary>
		/// Each entry is packed as "work#waterheat#method", keyed by the enum name plus "CalcInfo".
		/// For example, Manual with {"1.5","0.3"} becomes stringMap["ManualCalcInfo"] =
		/// "1.5#0.3#DIN16814ISO13790".
		/// </summary>
		protected void WriteCalculationInfo(ComputableEntity sellarioEntity, IDictionary<string, string> stringMap,
			Helper.CalculationType calcType)
		{
			// A whole entity's write (None, Undefined, Manual) starts from a fresh string map: it writes every calculation's info.
			var wholeEntity = new[] { Helper.CalculationType.None, Helper.CalculationType.Undefined, Helper.CalculationType.Manual };
			if (sellarioEntity.CalculationsInfo != null && wholeEntity.Contains(calcType))
				sellarioEntity.CalculationsInfo.Keys.Except(wholeEntity).ToList().ForEach(type => WriteCalculationInfo(sellarioEntity, stringMap, type));

			// An entry needs at least two values, work and water heat, to be written. A third
			// value, the method, is optional.
			if (sellarioEntity.CalculationsInfo == null ||
			    !sellarioEntity.CalculationsInfo.ContainsKey(calcType) ||
			    sellarioEntity.CalculationsInfo[calcType] == null ||
			    sellarioEntity.CalculationsInfo[calcType].Length <= 1)
			{
				return;
			}

			var valwork = sellarioEntity.CalculationsInfo[calcType][0];
			var valwaterheat = sellarioEntity.CalculationsInfo[calcType][1];
			var methodstring = sellarioEntity.CalculationsInfo[calcType].Length > 2
				? sellarioEntity.CalculationsInfo[calcType][2]
				: Helper.RenderingMethod.DIN16814ISO13790.ToString();

			stringMap[calcType + "CalcInfo"] = $"{valwork}#{valwaterheat}#{methodstring}";
		}

		/// <summary>
		/// Parses what WriteCalculationInfo packed, for every CalculationType whose key is present.
		/// Entries already in CalculationsInfo are overwritten only for keys found in the map; the
		/// others are kept.
		/// </summary>
		protected void WrapCalculationInfo(ComputableEntity sellarioEntity, IDictionary<string, string> stringMap)
		{
			if (sellarioEntity.CalculationsInfo == null)
			{
				sellarioEntity.CalculationsInfo = new Dictionary<Helper.CalculationType, string[]>();
			}

			foreach (Helper.CalculationType calcType in Enum.GetValues(typeof(Helper.CalculationType)))
			{
				var dictionaryEntry = calcType + "CalcInfo";
				if (!stringMap.ContainsKey(dictionaryEntry))
				{
					continue;
				}

				var temp = stringMap[dictionaryEntry].Split(new[] {'#'}).ToList();
				// Only one value is appended. Older two-part strings such as "1.5#0.3" become
				// {"1.5","0.3","DIN16814ISO13790"}, but a one-part string ends up with just two
				// elements.
				if (temp.Count < 3)
				{
					temp.Add(Helper.RenderingMethod.DIN16814ISO13790.ToString());
				}

				sellarioEntity.CalculationsInfo[calcType] = temp.ToArray();
			}
		}

		#endregion


		#region GetParams

		/// <summary>
		/// The first vertex loop is the outer boundary and any further loops become InnerFaces.
		/// After duplicates are removed, exactly four points give a rectangle and any other count
		/// gives a polygon with its area computed. That area is then replaced by the Revit face
		/// area.
		/// </summary>
		public static Face WrapFace(Autodesk.Revit.DB.Face face, ElementId Id, Transform matrix)
		{
			var pntList = new List<Point3D>();
			var vertices = RevitHelper.GetAllFaceVertices(face, matrix);

			//Outer Face
			foreach (var v in vertices.First())
			{
				var point = v.ToWorldPoint();
				pntList.Add(point);
			}

			// Repeated points, such as a loop's closing point, collapse into one under
			// Point3DEqualityComparer, so a closed rectangle counts as four points.
			pntList = new HashSet<Point3D>(pntList, new Point3DEqualityComparer()).ToList();

			Face wFace;
			if (pntList.Count == 4)
			{
				wFace = Face.CreateRectangle(pntList);
			}
			else
			{
				wFace = new Face(pntList);
				wFace.CalculateArea(false);
			}

			//Inner Faces
			if (wFace != null && vertices.Count > 1)
			{
				wFace.InnerFaces = new List<Face>();
				for (int j = 1; j < vertices.Count; j++) //Loop through inner faces of extrusions
				{
					var innerVertices = vertices[j];
					pntList = new List<Point3D>();


					foreach (var v in innerVertices)
					{
						var point = v.ToWorldPoint();
						pntList.Add(point);
					}

					pntList = new HashSet<Point3D>(pntList, new Point3DEqualityComparer()).ToList();

					// Inner faces get no CalculateArea call, unlike the outer one.
					var innerFace = new Face(pntList);
					if (innerFace != null)
					{
						wFace.InnerFaces.Add(innerFace);
					}
				}
			}

			// WrapId can return null for an invalid id, so the native face is attached only when
			// an ID was created.
			wFace.Id = WrapId(Id);
			if (wFace.Id != null)
			{
				wFace.Id.NativeObject = face;
			}

			// Revit gives area in square feet, so it is scaled by the foot-to-meter factor twice.
			// For example, 10 ft² × 0.3048² ≈ 0.929 m².
			wFace.Area = face.Area * toMeter * toMeter;
			return wFace;
		}

		/// <summary>
		/// Builds a single face with no inner loops. Adjacent edges share end points, which the
		/// deduplication below removes. Any exception makes this return null, so callers must
		/// handle a null face.
		/// </summary>
		public static Face WrapFace(EdgeArray edges, Transform matrix, bool returnInWorldCoord = true)
		{
			try
			{
				var pntList = new List<Point3D>();
				foreach (Edge e in edges)
				{
					// Each edge contributes its tessellated points, from its start to its end (an
					// arc more than its two ends), moved by the transform.
					foreach (var p in e.Tessellate())
					{
						var p1 = matrix.OfPoint(p);
						// returnInWorldCoord chooses between the world-point conversion and the
						// plain Point3D conversion of the transformed point.
						pntList.Add(returnInWorldCoord ? p1.ToWorldPoint() : p1.ToPoint3D());
					}
				}

				pntList = new HashSet<Point3D>(pntList, new Point3DEqualityComparer()).ToList();
				Face wFace;
				if (pntList.Count == 4)
				{
					wFace = Face.CreateRectangle(pntList);
				}
				else
				{
					wFace = new Face(pntList);
					wFace.CalculateArea(false);
				}

				return wFace;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null for InvalidElementId or when the ID gets no SessionId. Otherwise it records
		/// the long value as SerializableId, which is the form used for storage.
		/// </summary>
		public static ID WrapId(ElementId rvtId)
		{
			if (rvtId == ElementId.InvalidElementId)
			{
				return null;
			}

			var id = new ID(rvtId);
			if (id.SessionId == null)
			{
				return null;
			}

			id.SerializableId = RevitVersionHandler.GetElementIdAsLongValue(rvtId);
			return id;
		}

		/// <summary>
		/// Returns null for empty input. Otherwise the array matches the input's length and order,
		/// and slots for ids that did not wrap stay null.
		/// </summary>
		public static ID[] WrapIds(IList<ElementId> rvtIds)
		{
			if (rvtIds.HasNoElement())
			{
				return null;
			}
			var mbsidlist = new ID[rvtIds.Count];
			for (int i = 0; i < rvtIds.Count; i++)
			{
				var id = WrapId(rvtIds[i]);
				if (id != null)
				{
					mbsidlist[i] = id;
				}
			}

			return mbsidlist;
		}

		/// <summary>
		/// Returns null when either argument is null or the storage holds no valid entity for the
		/// schema. The group name comes from the "Parameter1" field.
		/// </summary>
		public static Group WrapGroup(DataStorage groupDS, Schema groupSchema)
		{
			if (groupDS == null || groupSchema == null)
			{
				return null;
			}

			var groupEntity = groupDS.GetEntity(groupSchema);
			if (!groupEntity.IsValid())
			{
				return null;
			}
			var sellarioGroup = new Group()
			{
				Name = groupEntity.Get<string>("Parameter1"),
				Id = WrapId(groupDS.Id)
			};

			return sellarioGroup;
		}

		/// <summary>
		/// Conversion factors are computed once and shared by all instances.
		/// </summary>
		public static readonly double toMeter = Helper.FootToMeter(1.0);
		public static readonly double toFoot = Helper.MeterToFoot(1.0);

		/// <summary>
		/// A null design option means the main model. For other options, "&lt;primary&gt;" is
		/// stripped and the name trimmed.
		/// </summary>
		public static string GetDesignOptionName(DesignOption designOption)
		{
			return designOption == null ? "Main Model" : designOption.Name.Replace("<primary>", "").Trim();
		}

		/// <summary>
		/// The element's own value wins: the room number for rooms and the mark parameter for all
		/// other types. Only if that is blank does the stored StringMap "Name" apply. The result is
		/// empty when neither has a value.
		/// </summary>
		public string WrapEntityName(Element element, Entity schemaEntity, Helper.EntityType entityType)
		{
			var name = string.Empty;
			if (entityType == Helper.EntityType.Room)
			{
				var room = element as Room;
				if (!string.IsNullOrWhiteSpace(room.Number))
				{
					name = room.Number;
				}
			}
			else if (entityType == Helper.EntityType.Amenity)
			{
				name = element.GetBuiltInParameterValue(BuiltInParameter.ALL_MODEL_MARK, "");
			}
			else
			{
				var solidId = element.GetBuiltInParameterValue(BuiltInParameter.ALL_MODEL_MARK, "");
				if (!string.IsNullOrWhiteSpace(solidId))
				{
					name = solidId;
				}
			}

			if (string.IsNullOrWhiteSpace(name))
			{
				var schemaBasedMap = schemaEntity.Get<IDictionary<string, string>>("StringMap");
				if (string.IsNullOrWhiteSpace(name))
				{
					if (schemaBasedMap != null && schemaBasedMap.ContainsKey("Name"))
					{
						name = schemaBasedMap["Name"];
					}
				}
			}

			return name;
		}

		/// <summary>
		/// Returns {building, floor, name}. Stored StringMap values are read first. A non-blank
		/// room number or mark then overrides the name, while floor and building are taken from the
		/// element only when the stored value is blank.
		/// </summary>
		public string[] WrapName(Element element, Entity schemaEntity, Helper.EntityType entityType)
		{
			var schemaBasedMap = schemaEntity.Get<IDictionary<string, string>>("StringMap");
			var buildingName = string.Empty;
			var floorName = string.Empty;
			var name = string.Empty;
			if (schemaBasedMap != null)
			{
				if (schemaBasedMap.ContainsKey("Name"))
				{
					name = schemaBasedMap["Name"];
				}

				if (schemaBasedMap.ContainsKey("FloorName"))
				{
					floorName = schemaBasedMap["FloorName"];
				}

				if (schemaBasedMap.ContainsKey("BuildingName"))
				{
					buildingName = schemaBasedMap["BuildingName"];
				}
			}

			if (entityType == Helper.EntityType.Room)
			{
				Room room = element as Room;
				if (!string.IsNullOrWhiteSpace(room.Number))
				{
					name = room.Number;
				}

				if (string.IsNullOrWhiteSpace(floorName))
				{
					floorName = room.GetRoomLevelName();
				}

				if (string.IsNullOrWhiteSpace(buildingName))
				{
					// Falls back to "Unnamed Building" when the room has no SELLARIO_BuildingName
					// value.
					buildingName = room.GetParameterValueFromElement("SELLARIO_BuildingName", "Unnamed Building");
				}
			}
			else if (entityType == Helper.EntityType.Amenity)
			{
				// Amenities get no building fallback, so their building name stays empty unless
				// one is stored.
				var solidId = element.GetBuiltInParameterValue(BuiltInParameter.ALL_MODEL_MARK, "");
				if (!string.IsNullOrWhiteSpace(solidId))
				{
					name = solidId;
				}

				if (string.IsNullOrWhiteSpace(floorName))
				{
					floorName = element.GetAmenityLevelName();
				}
			}
			else
			{
				var solidId = element.GetBuiltInParameterValue(BuiltInParameter.ALL_MODEL_MARK, "");
				if (!string.IsNullOrWhiteSpace(solidId))
				{
					name = solidId;
				}

				if (string.IsNullOrWhiteSpace(floorName))
				{
					floorName = element.GetWindowLevelName();
				}

				if (string.IsNullOrWhiteSpace(buildingName))
				{
					buildingName = element.GetParameterValueFromElement("SELLARIO_BuildingName", "Unnamed Building");
				}
			}

			return new[] {buildingName, floorName, name};
		}

		#endregion

		#endregion
	}
}
