/*
 * Converts a Revit room that carries a ROOM extensible-storage entity into the framework's Room,
 * and writes that Room back. Wrap reads the room in a fixed order: link info and id, then the
 * string, double and int maps (WrapDetails), then the outline (WrapFace) and the int-keyed result
 * map (WrapResults). Write goes the other way: host rooms save user fields as shared parameters,
 * then WriteDetails and WriteResults fill the entity. Array results are stored one value per key,
 * at a base key times 100 plus the index, and every key left unread falls back to -1 or to a
 * per-calculation default. Each reader's index layout must match its writer's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using static BridaNex.Helper;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Room = DrasaVan.DataAccessLayer.Framework.Room;

namespace ZallaRia.DataAccessLayer.Wrapper
{
	/// <summary>
	/// Reads and writes the room's schema entity through RevitBaseDal.RevitVersionHandler. The
	/// Schema and SchemaName it uses are shared with the base class.
	/// </summary>
	internal class WrapRoom : WrapEntity
	{
		public WrapRoom(Document doc, Guid guid) : base(doc, guid)
		{
			// SchemaName is assigned after the base constructor has run, so code inside that
			// constructor would still see the value from before this line.
			SchemaName = "ROOM";
		}

		/// <summary>
		/// The entity must be a Room. Any other type leaves room null, and the first member access
		/// throws.
		/// </summary>
		public override void Write(ComputableEntity sellarioEntity, Element element, Entity schemaEntity)
		{
			var room = sellarioEntity as Room;

			// A linked room skips shared parameters. WriteDetails stores the same user fields in
			// the entity's string and double maps instead.
			if (!room.IsFromLinkedModel)
			{
				// save user entered data:
				if (!SaveSharedParameters(element, room))
					throw new Exception($"Failed to set shared parameters for room: {room.UniqueId}");
			}

			// WriteDetails runs first because it replaces StringMap with a new dictionary.
			// WriteResults then reads that map back and adds the calculation info to it; in the
			// reverse order, the calculation info would be lost.
			WriteDetails(room, schemaEntity);
			// CalculationType.None takes every block in WriteResults whatever the regulation, so
			// the regulation passed here has no effect.
			WriteResults(room, schemaEntity, CalculationType.None, Regulations.ActualDaylightFactor);
		}

		/// <summary>
		/// calcType picks which result blocks are written, and None writes all of them. For DF and
		/// SDA the regulation narrows the choice to one regulation's block. For example, DF with
		/// EN17037 writes only the EN lit areas, the ADF and median, the minimums and the
		/// DFFactorsEN climate keys.
		/// </summary>
		public override void WriteResults(ComputableEntity sellarioEntity, Entity schemaEntity, CalculationType calcType, Regulations regulation)
		{
			var room = sellarioEntity as Room;

			try
			{
				// Without a schema, nothing is written and the entity keeps its previous results.
				if (Schema == null)
					return;

				// The existing result map is read and then updated key by key. Keys from
				// calculation types that are not selected keep the values stored earlier.
				var map = RevitBaseDal.RevitVersionHandler?.GetEntityDoubleResultMap(schemaEntity);

				if (calcType == CalculationType.APSH || calcType == CalculationType.None)
				{
					// Index 0 of each sunlight pair goes to the Ex key and index 1 to the Pr key.
					// WrapResults rebuilds the pairs in the same order.
					map[RoomResultKey.SPSHEx] = room.SunlightSummer[0];
					map[RoomResultKey.SPSHPr] = room.SunlightSummer[1];
					map[RoomResultKey.WPSHEx] = room.SunlightWinter[0];
					map[RoomResultKey.WPSHPr] = room.SunlightWinter[1];
				}

				if (calcType == CalculationType.ROL || calcType == CalculationType.None)
				{
					// The ROL, DD, ASE, SE and PointInTime lit-area arrays are pairs: index 0 goes
					// to the Ex key and index 1 to the Pr key.
					map[RoomResultKey.ROLEx] = room.LitAreas[CalculationType.ROL].Result[0];
					map[RoomResultKey.ROLPr] = room.LitAreas[CalculationType.ROL].Result[1];
				}

				if (calcType == CalculationType.DD || calcType == CalculationType.None)
				{
					map[RoomResultKey.DDEx] = room.LitAreas[CalculationType.DD].Result[0];
					map[RoomResultKey.DDPr] = room.LitAreas[CalculationType.DD].Result[1];
				}

				if (calcType == CalculationType.None
				    || (calcType == CalculationType.DF && regulation == Regulations.BREEAM))
				{
					// The DF lit-area array holds all regulations side by side: 0/1 BREEAM, 2/3
					// EN, 4/5 BSEN, 6/7 EN minimum, 8 the BREEAM calculation area and 9 the BREEAM
					// target. WrapResults rebuilds the array in the same order, so the indices
					// here must not drift.
					map[RoomResultKey.DF_BREEAM_LitAreaEx] = room.LitAreas[CalculationType.DF].Result[0];
					map[RoomResultKey.DF_BREEAM_LitAreaPr] = room.LitAreas[CalculationType.DF].Result[1];
					map[RoomResultKey.DF_BREEAMCalculationArea] = room.LitAreas[CalculationType.DF].Result[8];
					map[RoomResultKey.DF_BREEAMTargetAdf] = room.LitAreas[CalculationType.DF].Result[9];
					// AverageDaylightFactor is keyed by regulation. For BREEAM only slots 0 and 1
					// are stored; slot 2 is set to -1 when the room is read back.
					map[RoomResultKey.ADF_BREEAM_Ex] = room.AverageDaylightFactor[Regulations.BREEAM].Result[0];
					map[RoomResultKey.ADF_BREEAM_Pr] = room.AverageDaylightFactor[Regulations.BREEAM].Result[1];
					map[RoomResultKey.DF_BREEAM_MinEx] = room.MinDaylightFactor[Regulations.BREEAM].Result[0];
					map[RoomResultKey.DF_BREEAM_MinPr] = room.MinDaylightFactor[Regulations.BREEAM].Result[1];
					map[RoomResultKey.DF_BREEAM_MaxEx] = room.MaxDaylightFactor[Regulations.BREEAM].Result[0];
					map[RoomResultKey.DF_BREEAM_MaxPr] = room.MaxDaylightFactor[Regulations.BREEAM].Result[1];
				}

				if (calcType == CalculationType.None ||
				    (calcType == CalculationType.DF && regulation == Regulations.EN17037))
				{
					map[RoomResultKey.DF_EN_LitAreaEx] = room.LitAreas[CalculationType.DF].Result[2];
					map[RoomResultKey.DF_EN_LitAreaPr] = room.LitAreas[CalculationType.DF].Result[3];

					map[RoomResultKey.DF_EN_MinLitAreaEx] = room.LitAreas[CalculationType.DF].Result[6];
					map[RoomResultKey.DF_EN_MinLitAreaPr] = room.LitAreas[CalculationType.DF].Result[7];

					map[RoomResultKey.ADF_EN_Existing] = room.AverageDaylightFactor[Regulations.EN17037].Result[0];
					map[RoomResultKey.ADF_EN_Proposed] = room.AverageDaylightFactor[Regulations.EN17037].Result[1];
					// Slot 2 of the EN17037 average-factor array holds the median and is stored
					// under its own key.
					map[RoomResultKey.DF_EN_MedianPr] = room.AverageDaylightFactor[Regulations.EN17037].Result[2];
					map[RoomResultKey.DF_EN_MinEx] = room.MinDaylightFactor[Regulations.EN17037].Result[0];
					map[RoomResultKey.DF_EN_MinPr] = room.MinDaylightFactor[Regulations.EN17037].Result[1];
					// WriteClimateInfo writes the EN17037 DF climate factors under DFFactorsEN *
					// 100 + i, one key per value.
					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.DF, Regulations.EN17037,
						RoomResultKey.DFFactorsEN);
				}

				if (calcType == CalculationType.None
				    || (calcType == CalculationType.DF && regulation == Regulations.BS_EN17037))
				{
					// The BS_EN17037 block follows the EN layout: average factors in slots 0–2,
					// minimums in 0–1, and DF lit areas 4/5.
					map[RoomResultKey.ADF_BSEN_Existing] = room.AverageDaylightFactor[Regulations.BS_EN17037].Result[0];
					map[RoomResultKey.ADF_BSEN_Proposed] = room.AverageDaylightFactor[Regulations.BS_EN17037].Result[1];
					map[RoomResultKey.DF_BSEN_MedianPr] = room.AverageDaylightFactor[Regulations.BS_EN17037].Result[2];
					map[RoomResultKey.DF_BSEN_MinEx] = room.MinDaylightFactor[Regulations.BS_EN17037].Result[0];
					map[RoomResultKey.DF_BSEN_MinPr] = room.MinDaylightFactor[Regulations.BS_EN17037].Result[1];

					map[RoomResultKey.DF_BSEN_LitAreaEx] = room.LitAreas[CalculationType.DF].Result[4];
					map[RoomResultKey.DF_BSEN_LitAreaPr] = room.LitAreas[CalculationType.DF].Result[5];
					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.DF,
						Regulations.BS_EN17037, RoomResultKey.DFFactorsBSEN);
				}

				// All 21 view results are stored under ViewResults * 100 + i. For example, i = 5
				// is stored under ViewResults * 100 + 5. WrapResults reads back exactly 21, so the
				// count must be the same in both places.
				if (calcType == CalculationType.View || calcType == CalculationType.None)
					for (var i = 0; i < 21; i++)
						map[RoomResultKey.ViewResults * 100 + i] = room.LitAreas[CalculationType.View].Result[i];

				if (calcType == CalculationType.DI || calcType == CalculationType.None)
				{
					// DaylightAutonomyResults is a flat array: 0–3 DI BREEAM, 4–5 SDA EN, 6–7
					// LEED, 8–9 EFA, 10–11 BSEN, 12–17 more DI BREEAM values and 18–19 SDA BREEAM.
					// WrapResults builds it in that order.
					map[RoomResultKey.DIReqLuxHrsBREEAM] = room.DaylightAutonomyResults[0];
					map[RoomResultKey.DIOffsetFromPerimeterBREEAM] = room.DaylightAutonomyResults[1];
					map[RoomResultKey.DIWlpHrBREEAM] = room.DaylightAutonomyResults[2];
					map[RoomResultKey.DIOccupiedHrBREEAM] = room.DaylightAutonomyResults[3];
					map[RoomResultKey.DI_BREEAM_AvgLux] = room.DaylightAutonomyResults[12];
					map[RoomResultKey.DI_BREEAM_LitAreaAvgLux] = room.DaylightAutonomyResults[13];
					// An array shorter than 18 values stores -1 for the four achieved-hours keys
					// in slots 14–17. For example, a 14-value array writes -1 to each. This -1 is
					// also the default WrapResults gives a missing key.
					map[RoomResultKey.DI_BREEAM_AvgAchievedHours] = room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[14];
					map[RoomResultKey.DI_BREEAM_LitAreaAchievedHours] =
						room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[15];
					map[RoomResultKey.DI_BREEAM_AvgWLPAchievedHours] = room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[16];
					map[RoomResultKey.DI_BREEAM_LitAreaWLPAchievedHours] =
						room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[17];

					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.DI,
						Regulations.BREEAM, RoomResultKey.DIFactorsBREEAM);
				}

				if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.BREEAM))
				{
					// The SDA lit-area array keeps one slot per regulation: 1 EN, 2 EN minimum, 3
					// LEED, 4 EFA, 5 BSEN, 6 BREEAM and 7 BREEAM minimum.
					map[RoomResultKey.SDALitAreaBREEAM] = room.LitAreas[CalculationType.SDA].Result[6];
					map[RoomResultKey.SDALitAreaMinBREEAM] = room.LitAreas[CalculationType.SDA].Result[7];
					map[RoomResultKey.SDAAvgLuxBREEAM] = room.DaylightAutonomyResults[18];
					map[RoomResultKey.SDAOccupiedHrBREEAM] = room.DaylightAutonomyResults[19];

					// The BREEAM SDA climate factors go under SDAFactorsBREEAM * 100 + i.
					// WrapClimateInfo reads five values back from there.
					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.SDA, Regulations.BREEAM, RoomResultKey.SDAFactorsBREEAM);
				}

				if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.EN17037))
				{
					map[RoomResultKey.SDALitAreaEN] = room.LitAreas[CalculationType.SDA].Result[1];
					map[RoomResultKey.SDALitAreaMinEN] = room.LitAreas[CalculationType.SDA].Result[2];
					map[RoomResultKey.SDAAvgLuxEN] = room.DaylightAutonomyResults[4];
					map[RoomResultKey.SDAOccupiedHrEN] = room.DaylightAutonomyResults[5];

					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.SDA,
						Regulations.EN17037, RoomResultKey.SDAFactorsEN);
				}

				if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.LEED))
				{
					map[RoomResultKey.SDALitAreaLEED] = room.LitAreas[CalculationType.SDA].Result[3];
					map[RoomResultKey.SDAAvgLuxLEED] = room.DaylightAutonomyResults[6];
					map[RoomResultKey.SDAOccupiedHrLEED] = room.DaylightAutonomyResults[7];

					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.SDA, Regulations.LEED, RoomResultKey.SDAFactorsLEED);
				}

				if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.EFA))
				{
					map[RoomResultKey.SDALitAreaEFA] = room.LitAreas[CalculationType.SDA].Result[4];
					map[RoomResultKey.SDAAvgLuxEFA] = room.DaylightAutonomyResults[8];
					map[RoomResultKey.SDAOccupiedHrEFA] = room.DaylightAutonomyResults[9];

					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.SDA, Regulations.EFA, RoomResultKey.SDAFactorsEFA);
				}

				if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.BS_EN17037))
				{
					map[RoomResultKey.SDALitAreaBSEN] = room.LitAreas[CalculationType.SDA].Result[5];
					// For BS_EN17037, slots 10 and 11 hold occupied hours and median lux rather
					// than the average lux used by the other regulations.
					map[RoomResultKey.SDAOccupiedHrBSEN] = room.DaylightAutonomyResults[10];
					map[RoomResultKey.SDAMedianLuxBSEN] = room.DaylightAutonomyResults[11];

					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.SDA, Regulations.BS_EN17037,
						RoomResultKey.SDAFactorsBSEN);
				}

				if (calcType == CalculationType.UDI || calcType == CalculationType.None)
				{
					// The four UDI lit areas are stored under UDILitAreaEFA * 100 + 0..3, matching
					// the four-slot array that WrapResults allocates.
					for (var i = 0; i < 4; ++i)
						map[RoomResultKey.UDILitAreaEFA * 100 + i] = room.LitAreas[CalculationType.UDI].Result[i];

					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.UDI, Regulations.EFA, RoomResultKey.UDIFactorsEFA);
				}

				if (calcType == CalculationType.ASE || calcType == CalculationType.None)
				{
					map[RoomResultKey.ASEEx] = room.LitAreas[CalculationType.ASE].Result[0];
					map[RoomResultKey.ASEPr] = room.LitAreas[CalculationType.ASE].Result[1];

					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.ASE, Regulations.LEED,
						RoomResultKey.ASEFactorsLEED);
				}

				if (calcType == CalculationType.SE || calcType == CalculationType.None)
				{
					map[RoomResultKey.SEEx] = room.LitAreas[CalculationType.SE].Result[0];
					map[RoomResultKey.SEPr] = room.LitAreas[CalculationType.SE].Result[1];
				}

				if (calcType == CalculationType.SGA || calcType == CalculationType.None)
				{
					// The twelve SGA values go under SGALitArea * 100 + 0..11. Climate factors are
					// then written for both EN17037 and BS_EN17037.
					for (var i = 0; i < 12; ++i)
						map[RoomResultKey.SGALitArea * 100 + i] = room.LitAreas[CalculationType.SGA].Result[i];

					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.SGA, Regulations.EN17037, RoomResultKey.SGAFactorsEN);
					WriteClimateInfo(room.ClimateCalcFactors, map, CalculationType.SGA, Regulations.BS_EN17037, RoomResultKey.SGAFactorsBSEN);
				}

				if (calcType == CalculationType.PointInTime || calcType == CalculationType.None)
				{
					// PointInTime stores only proposed values: lit area in slot 0 and average lux
					// in slot 1.
					map[RoomResultKey.PointInTimeLitAreaPr] = room.LitAreas[CalculationType.PointInTime].Result[0];
					map[RoomResultKey.PointInTimeAvgLuxPr] = room.LitAreas[CalculationType.PointInTime].Result[1];
				}

				// set calculation info for all calc types:
				var stringMap = schemaEntity.Get<IDictionary<string, string>>(Schema.GetField("StringMap"));
				// The string map read back here already holds what WriteDetails stored.
				// WriteCalculationInfo adds to it, restricted by calcType.
				WriteCalculationInfo(room, stringMap, calcType);

				// Both maps are written back only after every selected block has filled them.
				schemaEntity.Set("StringMap", stringMap);
				RevitBaseDal.RevitVersionHandler.SetEntityDoubleResultMap(schemaEntity, map);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Returns null when the element is not a Revit room or the entity is missing or invalid.
		/// It throws RegisteredEntityException when no outline with non-zero area can be built.
		/// Link info is set before WrapDetails and the transform lookup because both depend on
		/// IsFromLinkedModel and LinkedModelId.
		/// </summary>
		public override ComputableEntity Wrap(Element element, long linkedElementId, Entity schemaEntity)
		{
			if (!(element is Autodesk.Revit.DB.Architecture.Room revitRoom))
				return null;

			if (schemaEntity == null)
				return null;

			if (!schemaEntity.IsValid())
				return null;

			var sellarioRoom = new Room();
			RevitBaseDal.SetLinkedModelInfo(element, linkedElementId, sellarioRoom);
			sellarioRoom.Id = WrapId(element.Id);
			// The id's NativeObject carries the linked element id passed in by the caller.
			sellarioRoom.Id.NativeObject = linkedElementId;

			WrapDetails(sellarioRoom, schemaEntity);

			// The transform maps a linked room's vertices into host coordinates. When it is null,
			// WrapFace uses the vertices as they are.
			var linkTransform = RevitBaseDal.GetLinkedModelTransform(revitRoom, sellarioRoom.LinkedModelId, EntityType.Room);

			// A null face comes from WrapFace's catch or from an empty outer loop. Either one, or
			// a zero area, stops wrapping with an exception.
			sellarioRoom.Face = WrapFace(element, linkTransform);
			if (sellarioRoom.Face == null || DrasaVan.DataAccessLayer.Framework.Entity.isZero(sellarioRoom.Face.Area))
				throw new RegisteredEntityException(EntityType.Room, sellarioRoom.UniqueId, $"Could not determine face for room {sellarioRoom.UniqueId}.");

			// The face shares the room's Id object.
			sellarioRoom.Face.Id = sellarioRoom.Id;

			WrapResults(sellarioRoom, schemaEntity);
			WrapTextIDs(sellarioRoom, schemaEntity);
			WrapSolidIDs(sellarioRoom, schemaEntity);

			// A FloorName stored as an override wins. Otherwise the name comes from the room's
			// level.
			if (string.IsNullOrWhiteSpace(sellarioRoom.FloorName))
				sellarioRoom.FloorName = RevitRoomHelper.GetRoomLevelName(revitRoom);

			// A non-blank room Number replaces the Name read from the entity's string map.
			if (!string.IsNullOrWhiteSpace(revitRoom.Number))
				sellarioRoom.Name = revitRoom.Number;

			sellarioRoom.DesignOptionName = GetDesignOptionName(revitRoom.DesignOption);

			// RoomType is read from the ROOM_DEPARTMENT parameter, and "Undefined" is the fallback.
			sellarioRoom.RoomType = RevitParamHelper.GetBuiltInParameterValue(revitRoom, BuiltInParameter.ROOM_DEPARTMENT, "Undefined");

			// Linked rooms already took these fields from the entity maps in WrapDetails. Host
			// rooms read them from shared parameters, with defaults for missing values.
			if (!sellarioRoom.IsFromLinkedModel)
			{
				// set user entered data:
				LoadSharedParameters(revitRoom, sellarioRoom);
			}

			// The surface area is recomputed last, replacing the SurfaceArea value WrapDetails
			// read from the double map.
			sellarioRoom.SurfaceArea = sellarioRoom.CalculateTotalSurfArea();

			return sellarioRoom;
		}

		/// <summary>
		/// The room's boundary loops come keyed by name: "Outer" is the outline, and every other
		/// non-empty key is an inner loop. Each vertex is moved by the link transform when one is
		/// given. Any exception returns null.
		/// </summary>
		public override Face WrapFace(Element element, Transform linkTransform)
		{
			try
			{
				var allFaceVerts = RevitRoomHelper.GetRoomFaceVertices(element as Autodesk.Revit.DB.Architecture.Room);

				var outerVertices = allFaceVerts.ContainsKey("Outer")
					? allFaceVerts["Outer"]
					: null;

				// A missing or empty outer loop gives no face.
				if (outerVertices.HasNoElement())
					return null;

				var sellarioPointList = new List<Point3D>();
				foreach (var vertex in outerVertices)
				{
					var localTransVertex = linkTransform == null
						? vertex
						: linkTransform.OfPoint(vertex);

					sellarioPointList.Add(localTransVertex.ToWorldPoint());
				}

				var sellarioFace = new Face(sellarioPointList);
				// Floor outlines are treated as horizontal, so the normal is always +Z rather than
				// computed from the points, and the elevation is the floor's Z (as an AutoCAD room's).
				sellarioFace.Normal = new Vector(0, 0, 1);
				// The elevation is the Z of the first outline point after the transform.
				sellarioFace.Elevation = sellarioPointList[0].Z;

				// More than one entry means there are inner loops next to the outline.
				if (allFaceVerts.Count > 1)
				{
					sellarioFace.InnerFaces = new List<Face>();
					foreach (var innerVertPair in allFaceVerts)
					{
						if (innerVertPair.Key == "Outer" || innerVertPair.Value.HasNoElement())
							continue;

						var innerSellarioPointList = new List<Point3D>();
						foreach (var innerVertex in innerVertPair.Value)
						{
							var localTransVertex = linkTransform == null
								? innerVertex
								: linkTransform.OfPoint(innerVertex);

							innerSellarioPointList.Add(localTransVertex.ToWorldPoint());
						}

						var sellarioInnerFace = new Face(innerSellarioPointList);

						// Each inner face takes the outline's upward normal, so both share the
						// same orientation.
						if (sellarioFace.Normal != null)
							sellarioInnerFace.Normal = (Vector)sellarioFace.Normal.Clone();

						sellarioInnerFace.CalculateArea(false);

						// don't create thin gaps between face and inner faces:
						if (sellarioInnerFace.Area < 0.05)
							continue;

						sellarioFace.InnerFaces.Add(sellarioInnerFace);
					}
				}

				// The area is the outline's area minus every kept inner face. For example, an
				// outline of 20 with holes of 1.5 and 0.5 gives 18.
				sellarioFace.CalculateArea(false);

				if (sellarioFace.InnerFaces.HasElement())
					sellarioFace.InnerFaces.ForEach(f => sellarioFace.Area -= f.Area);

				return sellarioFace;
			}
			catch (Exception)
			{
				// Any failure while reading or transforming vertices becomes null, which Wrap
				// turns into RegisteredEntityException.
				return null;
			}
		}

		/// <summary>
		/// Binds ten shared parameters to the element's category in the Common_Parameters and
		/// Room_Parameters groups, then sets nine values. Returns false for a non-Room entity or
		/// when any bind or set fails. Write turns a false result into an exception.
		/// </summary>
		public override bool SaveSharedParameters(Element element, ComputableEntity sellarioEntity)
		{
			if (!(sellarioEntity is Room sellarioRoom))
				return false;

			var result = true;

			// `result &= ...` evaluates every call, so all binds are attempted even after one has
			// failed.
			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Text",
				"Common_Parameters",
				"SELLARIO_BuildingName", true, true, true);

			// SELLARIO_ResultLabel is bound with different flags from the others. No value is set
			// for it in this method.
			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.MultilineText",
				"Common_Parameters",
				"SELLARIO_ResultLabel", true, false, false);

			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Text",
				"Common_Parameters",
				"SELLARIO_Description", true, true, true);

			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Text",
				"Room_Parameters",
				"SELLARIO_PropertyType", true, true, true);

			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Number",
				"Room_Parameters",
				"SELLARIO_RequiredAdf", true, true, true);

			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Number",
				"Room_Parameters",
				"SELLARIO_CeilingHeight", true, true, true);

			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Number",
				"Room_Parameters",
				"SELLARIO_WallReflectance", true, true, true);

			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Number",
				"Room_Parameters",
				"SELLARIO_FloorReflectance", true, true, true);

			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Number",
				"Room_Parameters",
				"SELLARIO_CeilingReflectance", true, true, true);

			result &= RevitParamHelper.BindSharedParameter(element.Document, element.Category, "ParameterType.Number",
				"Room_Parameters",
				"SELLARIO_GridSpacing", true, true, true);

			// Values are set only when every bind succeeded. One failed bind leaves all nine
			// parameters untouched.
			if (result)
			{
				result &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_BuildingName", sellarioRoom.BuildingName);
				result &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_Description", sellarioRoom.Description);
				result &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_PropertyType", sellarioRoom.PropertyType);
				result &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_RequiredAdf", sellarioRoom.RequiredADF);
				result &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_CeilingHeight", sellarioRoom.CeilingHeight);
				result &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_WallReflectance", sellarioRoom.WallReflectance);
				result &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_FloorReflectance", sellarioRoom.FloorReflectance);
				result &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_CeilingReflectance", sellarioRoom.CeilingReflectance);
				result &= RevitParamHelper.SetParameterForElement(element, "SELLARIO_GridSpacing", sellarioRoom.GridSpacing);
			}

			return result;
		}

		/// <summary>
		/// Reads the user fields from shared parameters. A parameter that is missing takes the
		/// default given here: for example GridSpacing 0.3, reflectances 0.5 wall, 0.3 floor and
		/// 0.7 ceiling, CeilingHeight 2.5 and RequiredADF -1. A non-Room entity is ignored.
		/// </summary>
		public override void LoadSharedParameters(Element element, ComputableEntity sellarioEntity)
		{
			if (!(sellarioEntity is Room sellarioRoom))
				return;

			sellarioRoom.BuildingName = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_BuildingName", "Unnamed Building");
			sellarioRoom.Description = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_Description", "");
			sellarioRoom.PropertyType = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_PropertyType", "Other Building Types");
			sellarioRoom.RequiredADF = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_RequiredAdf", -1d);
			sellarioRoom.GridSpacing = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_GridSpacing", 0.3);
			sellarioRoom.WallReflectance = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_WallReflectance", 0.5);
			sellarioRoom.FloorReflectance = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_FloorReflectance", 0.3);
			sellarioRoom.CeilingReflectance = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_CeilingReflectance", 0.7);
			sellarioRoom.CeilingHeight = RevitParamHelper.GetParameterValueFromElement(element, "SELLARIO_CeilingHeight", 2.5);
		}

		/// <summary>
		/// Reads the fields that WriteDetails stored. Name and FileVersion and every double-map and
		/// int-map key are read with the indexer, so those entries must exist; only FloorName and
		/// WindowIds are optional. It must run after SetLinkedModelInfo, since the linked-model
		/// branch depends on IsFromLinkedModel.
		/// </summary>
		private void WrapDetails(Room r, Entity schemaEntity)
		{
			var stringMap = schemaEntity.Get<IDictionary<string, string>>("StringMap");

			r.Name = stringMap["Name"];
			r.FileVersion = stringMap["FileVersion"];
			r.FloorName = stringMap.ContainsKey("FloorName") ? stringMap["FloorName"] : "";
			// A stored floor name is an override, and stays one when the room is stored again.
			r.OverrideFloorName = stringMap.ContainsKey("FloorName");

			// WrapWindowIds must run before the next line, because the override flag is derived
			// from the WinIds it sets.
			WrapWindowIds(r, stringMap);
			// Stored window ids are an override, and stay one when the room is stored again.
			r.OverrideAttachedWindows = r.WinIds.HasElement();
			WrapCalculationInfo(r, stringMap);

			// The double map is read through the version handler, the same route WriteDetails uses
			// to store it.
			var doubleMap = RevitBaseDal.RevitVersionHandler.GetEntityDoubleMap(schemaEntity);
			r.AvgSurfaceReflectance = doubleMap["AvgSurfaceReflectance"];
			r.SurfaceArea = doubleMap["SurfaceArea"];
			r.VSCUsed = doubleMap["VSCUsed"];
			r.BelowWPFactor = doubleMap["BelowWPFactor"];
			r.WorkingPlaneHeights[CalculationType.ROL] = doubleMap["ROLWorkingPlaneHeight"];
			r.WorkingPlaneHeights[CalculationType.DD] = doubleMap["DDWorkingPlaneHeight"];
			r.WorkingPlaneHeights[CalculationType.View] = doubleMap["ViewWorkingPlaneHeight"];

			var intMap = schemaEntity.Get<IDictionary<string, int>>("IntMap");
			// Flags are stored as ints, 1 or 0. Any non-zero value reads as true.
			r.OverideSurfArea = intMap["OverideSurfArea"] != 0;
			r.AreaWeightedAvgReflectance = intMap["AreaWeightedAvgReflectance"] != 0;

			// Only linked rooms keep user fields in the entity. Host rooms read them later from
			// shared parameters.
			if (r.IsFromLinkedModel)
			{
				r.BuildingName = stringMap["BuildingName"];
				r.Description = stringMap["Description"];
				r.PropertyType = stringMap["PropertyType"];

				r.RequiredADF = doubleMap["RequiredADF"];
				r.CeilingHeight = doubleMap["CeilingHeight"];
				r.WallReflectance = doubleMap["WallReflectance"];
				r.FloorReflectance = doubleMap["FloorReflectance"];
				r.CeilingReflectance = doubleMap["CeilingReflectance"];
				r.GridSpacing = doubleMap["GridSpacing"];
			}
		}

		/// <summary>
		/// WinIds is null when no ids are stored or the string is blank, and a list otherwise.
		/// Blank and non-numeric entries are skipped, and the HashSet drops duplicate ids. An id
		/// stored with its link ("60:1234") keeps the link in its NativeObject.
		/// </summary>
		private void WrapWindowIds(Room r, IDictionary<string,string> stringMap)
		{
			r.WinIds = null;
			if (stringMap.ContainsKey("WindowIds"))
			{
				var winIdsString = stringMap["WindowIds"] as string;
				if (string.IsNullOrWhiteSpace(winIdsString))
					return;

				// A room loaded without a "WindowIds" entry keeps WinIds null.
				var idStrList = winIdsString.Split(',').ToList();

				if (idStrList.Count == 0)
					return;

				var ids = new HashSet<ID>();
				foreach (var winId in idStrList)
				{
					if(string.IsNullOrWhiteSpace(winId))
						continue;

					// The id is the last part after ':'. For example, "60:1234" gives id 1234.
					// "a:b:1234" still gives 1234, but with three parts no link is taken.
					var linkAndId = winId.Split(':');
					if(!long.TryParse(linkAndId[linkAndId.Length - 1], out var id))
						continue;

					var sellarioWinId = WrapId(RevitBaseDal.RevitVersionHandler.CreateElementId(id));
					// A parsed link of -1 is kept, so WriteWindowId can write "-1:..." again for a
					// host window of a linked room.
					if (linkAndId.Length == 2 && long.TryParse(linkAndId[0], out var link))
						sellarioWinId.NativeObject = link;
					ids.Add(sellarioWinId);
				}

				r.WinIds = ids.ToList();
			}
		}

		/// <summary>
		/// Rebuilds every result array from the int-keyed result map. Any missing key becomes -1,
		/// and the climate factors take the per-calculation defaults listed below. Slot orders must
		/// match the ones WriteResults uses.
		/// </summary>
		private void WrapResults(Room r, Entity schemaEntity)
		{
			var doubleResultMap = RevitBaseDal.RevitVersionHandler.GetEntityDoubleResultMap(schemaEntity);

			// Sunlight values are stored as doubles and narrowed to float here.
			r.SunlightSummer = new[]
			{
				(float)doubleResultMap.GetValueOrDefault(RoomResultKey.SPSHEx, -1), (float)doubleResultMap.GetValueOrDefault(RoomResultKey.SPSHPr, -1)
			};
			r.SunlightWinter = new[]
			{
				(float)doubleResultMap.GetValueOrDefault(RoomResultKey.WPSHEx, -1), (float)doubleResultMap.GetValueOrDefault(RoomResultKey.WPSHPr, -1)
			};

			r.LitAreas[CalculationType.ROL] = new DoubleArrayWrapper(new[]
			{
				doubleResultMap.GetValueOrDefault(RoomResultKey.ROLEx, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.ROLPr, -1)
			});
			r.LitAreas[CalculationType.DD] = new DoubleArrayWrapper(new[]
			{
				doubleResultMap.GetValueOrDefault(RoomResultKey.DDEx, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DDPr, -1)
			});
			// The DD contour traces its lit area into these slots (ROL and DD, existing and proposed, as the AutoCAD room has).
			r.ContourFaces = Enumerable.Range(0, 4).Select(i => new ContourFacesWrapper()).ToArray();

			// The BREEAM average array gets a third slot of -1 so that all three regulations have
			// the same length.
			r.AverageDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>
			{
				{
					Regulations.BREEAM,
					new DoubleArrayWrapper(new[]
					{
						doubleResultMap.GetValueOrDefault(RoomResultKey.ADF_BREEAM_Ex, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.ADF_BREEAM_Pr,
							-1), -1
					})
				},
				{
					Regulations.EN17037,
					new DoubleArrayWrapper(new[]
					{
						doubleResultMap.GetValueOrDefault(RoomResultKey.ADF_EN_Existing, -1),
						doubleResultMap.GetValueOrDefault(RoomResultKey.ADF_EN_Proposed, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DF_EN_MedianPr, -1)
					})
				},
				{
					Regulations.BS_EN17037,
					new DoubleArrayWrapper(new[]
					{
						doubleResultMap.GetValueOrDefault(RoomResultKey.ADF_BSEN_Existing, -1),
						doubleResultMap.GetValueOrDefault(RoomResultKey.ADF_BSEN_Proposed, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BSEN_MedianPr, -1)
					})
				}
			};

			// These ten slots follow the DF layout written in WriteResults: BREEAM, EN and BSEN
			// pairs, then EN minimum, then the BREEAM calculation area and target.
			r.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new[]
			{
				doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BREEAM_LitAreaEx, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BREEAM_LitAreaPr, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DF_EN_LitAreaEx, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DF_EN_LitAreaPr, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BSEN_LitAreaEx, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BSEN_LitAreaPr, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DF_EN_MinLitAreaEx, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DF_EN_MinLitAreaPr, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BREEAMCalculationArea, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BREEAMTargetAdf, -1)
			});

			r.MinDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>
			{
				{
					Regulations.BREEAM,
					new DoubleArrayWrapper(new[]
					{
						doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BREEAM_MinEx,
							-1), doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BREEAM_MinPr, -1)
					})
				},
				{
					Regulations.EN17037,
					new DoubleArrayWrapper(new[]
					{
						doubleResultMap.GetValueOrDefault(RoomResultKey.DF_EN_MinEx, -1),
						doubleResultMap.GetValueOrDefault(RoomResultKey.DF_EN_MinPr, -1)
					})
				},
				{
					Regulations.BS_EN17037,
					new DoubleArrayWrapper(new[]
					{
						doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BSEN_MinEx, -1),
						doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BSEN_MinPr, -1)
					})
				}
			};

			r.MaxDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>
			{
				{
					Regulations.BREEAM,
					new DoubleArrayWrapper(new[]
					{
						doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BREEAM_MaxEx,
							-1), doubleResultMap.GetValueOrDefault(RoomResultKey.DF_BREEAM_MaxPr, -1)
					})
				}
			};

			// Slot 0 is read from DILitAreaBREEAM. Slots 1–7 follow the per-regulation SDA layout.
			r.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new[]
			{
				doubleResultMap.GetValueOrDefault(RoomResultKey.DILitAreaBREEAM, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SDALitAreaEN, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.SDALitAreaMinEN, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SDALitAreaLEED, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.SDALitAreaEFA, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SDALitAreaBSEN, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.SDALitAreaBREEAM, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SDALitAreaMinBREEAM, -1)
			});

			// UDI, SGA and View arrays are allocated at fixed sizes of 4, 12 and 21, and each slot
			// is filled from base key * 100 + index.
			r.LitAreas[CalculationType.UDI] = new DoubleArrayWrapper(new double[4]);
			for (var i = 0; i < 4; ++i)
				r.LitAreas[CalculationType.UDI].Result[i] = doubleResultMap.GetValueOrDefault(RoomResultKey.UDILitAreaEFA * 100 + i, -1);

			// Twenty values, in the order WriteResults indexes DaylightAutonomyResults: DI BREEAM,
			// then SDA per regulation, then the extra DI BREEAM values, then SDA BREEAM.
			r.DaylightAutonomyResults = new[]
			{
				doubleResultMap.GetValueOrDefault(RoomResultKey.DIReqLuxHrsBREEAM, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DIOffsetFromPerimeterBREEAM, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DIWlpHrBREEAM, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DIOccupiedHrBREEAM, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.SDAAvgLuxEN, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SDAOccupiedHrEN, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.SDAAvgLuxLEED, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SDAOccupiedHrLEED, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.SDAAvgLuxEFA, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SDAOccupiedHrEFA, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.SDAOccupiedHrBSEN, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SDAMedianLuxBSEN, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DI_BREEAM_AvgLux, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.DI_BREEAM_LitAreaAvgLux, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DI_BREEAM_AvgAchievedHours, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DI_BREEAM_LitAreaAchievedHours, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DI_BREEAM_AvgWLPAchievedHours, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.DI_BREEAM_LitAreaWLPAchievedHours, -1),
				doubleResultMap.GetValueOrDefault(RoomResultKey.SDAAvgLuxBREEAM, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SDAOccupiedHrBREEAM, -1)
			};

			// Each call gives the default for each index when its key is absent. For example, DI
			// BREEAM takes 300, 100, 2000 and -1. The array length also sets how many keys are
			// read.
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.DI, Regulations.BREEAM,
				RoomResultKey.DIFactorsBREEAM, new[] { 300d, 100, 2000, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.SDA, Regulations.EN17037,
				RoomResultKey.SDAFactorsEN, new[] { 300d, 100, 0.5, 1, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.SDA, Regulations.LEED, RoomResultKey.SDAFactorsLEED,
				new[] { 300d, 0.5, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.SDA, Regulations.EFA, RoomResultKey.SDAFactorsEFA,
				new[] { 300d, 0.5, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.SDA, Regulations.BS_EN17037, RoomResultKey.SDAFactorsBSEN,
				new[] { 300d, 0.5, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.ASE, Regulations.LEED, RoomResultKey.ASEFactorsLEED,
				new[] { 1000d, 250, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.UDI, Regulations.EFA, RoomResultKey.UDIFactorsEFA,
				new[] { 300d, 3000, 0.8, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.DF, Regulations.EN17037, RoomResultKey.DFFactorsEN,
				new[] { 300d, 100, 1, -1, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.DF, Regulations.BS_EN17037, RoomResultKey.DFFactorsBSEN,
				new[] { 300d, -1, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.SGA, Regulations.EN17037, RoomResultKey.SGAFactorsEN,
				new[] { -1d, -1, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.SGA, Regulations.BS_EN17037, RoomResultKey.SGAFactorsBSEN,
				new[] { -1d, -1, -1 });
			WrapClimateInfo(r.ClimateCalcFactors, doubleResultMap, CalculationType.SDA, Regulations.BREEAM, RoomResultKey.SDAFactorsBREEAM,
				new[] { 300d, 100, 0.5, 1, -1 });

			// Each array is replaced with a new one for SGA, and its twelve slots are filled from
			// SGALitArea * 100 + i.
			r.LitAreas[CalculationType.SGA] = new DoubleArrayWrapper(new double[12]);
			for (var i = 0; i < 12; ++i)
				r.LitAreas[CalculationType.SGA].Result[i] = doubleResultMap.GetValueOrDefault(RoomResultKey.SGALitArea * 100 + i, -1);

			r.LitAreas[CalculationType.ASE] = new DoubleArrayWrapper(new[]
			{
				doubleResultMap.GetValueOrDefault(RoomResultKey.ASEEx, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.ASEPr, -1)
			});

			r.LitAreas[CalculationType.View] = new DoubleArrayWrapper(new double[21]);
			for (var i = 0; i < 21; ++i)
				r.LitAreas[CalculationType.View].Result[i] = doubleResultMap.GetValueOrDefault(RoomResultKey.ViewResults * 100 + i, -1);

			r.LitAreas[CalculationType.SE] = new DoubleArrayWrapper(new[]
			{
				doubleResultMap.GetValueOrDefault(RoomResultKey.SEEx, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.SEPr, -1)
			});

			r.LitAreas[CalculationType.PointInTime] = new DoubleArrayWrapper(new[]
			{
				doubleResultMap.GetValueOrDefault(RoomResultKey.PointInTimeLitAreaPr, -1), doubleResultMap.GetValueOrDefault(RoomResultKey.PointInTimeAvgLuxPr, -1)
			});
		}

		/// <summary>
		/// Builds new string, double and int maps and replaces the stored ones, so any key not
		/// added here is lost. FloorName is written only when it is an override, so the ContainsKey
		/// check in WrapDetails restores the flag.
		/// </summary>
		private void WriteDetails(Room r, Entity schemaEntity)
		{
			IDictionary<string, string> stringMap = new Dictionary<string, string>
			{
				{ "Name", r.Name }, { "FileVersion", Helper.GetFileVersion() }
			};

			if (r.OverrideFloorName)
				stringMap["FloorName"] = r.FloorName;

			// WriteWindowIds adds the "WindowIds" entry. It uses Add, which works because this map
			// is new and has no such key yet.
			WriteWindowIds(r, stringMap);

			IDictionary<string, double> doubleMap = new Dictionary<string, double>
			{
				{ "AvgSurfaceReflectance", r.AvgSurfaceReflectance }, { "SurfaceArea", r.SurfaceArea }, { "VSCUsed", r.VSCUsed }, { "BelowWPFactor", r.BelowWPFactor },
				{ "ROLWorkingPlaneHeight", r.WorkingPlaneHeights[CalculationType.ROL] }, { "DDWorkingPlaneHeight", r.WorkingPlaneHeights[CalculationType.DD] }, { "ViewWorkingPlaneHeight", r.WorkingPlaneHeights[CalculationType.View] }
			};

			// Linked rooms keep their user fields here, under the keys that WrapDetails reads for
			// linked rooms.
			if (r.IsFromLinkedModel)
			{
				stringMap["BuildingName"] = r.BuildingName;
				stringMap["Description"] = r.Description;
				stringMap["PropertyType"] = r.PropertyType;

				doubleMap["RequiredADF"] = r.RequiredADF;
				doubleMap["CeilingHeight"] = r.CeilingHeight;
				doubleMap["WallReflectance"] = r.WallReflectance;
				doubleMap["FloorReflectance"] = r.FloorReflectance;
				doubleMap["CeilingReflectance"] = r.CeilingReflectance;
				doubleMap["GridSpacing"] = r.GridSpacing;
			}

			schemaEntity.Set("StringMap", stringMap);
			// The double map goes through the version handler, just as WrapDetails reads it.
			RevitBaseDal.RevitVersionHandler.SetEntityDoubleMap(schemaEntity, doubleMap);

			// Booleans are stored as 1 or 0 and read back as non-zero in WrapDetails.
			IDictionary<string, int> intMap = new Dictionary<string, int>
			{
				{ "OverideSurfArea", r.OverideSurfArea ? 1 : 0 }, { "AreaWeightedAvgReflectance", r.AreaWeightedAvgReflectance ? 1 : 0 }
			};

			schemaEntity.Set("IntMap", intMap);
		}

		/// <summary>
		/// There are three cases. With an override and loaded windows, WinIds is rebuilt from the
		/// windows. With no windows but stored WinIds, those ids are written again. Otherwise an
		/// empty string is written, which WrapWindowIds reads as null WinIds.
		/// </summary>
		private void WriteWindowIds(Room r, IDictionary<string, string> stringMap)
		{
			string winIdsString = string.Empty;
			if (r.OverrideAttachedWindows && r.Windows.HasElement())
			{
				// WinIds is replaced here, so after writing it lists the loaded windows' ids.
				r.WinIds = new List<ID>();
				r.Windows.ForEach(w => { r.WinIds.Add(w.Id); });

				// The ids are stored as element id numbers joined by commas, and duplicates are
				// removed, e.g. "1234,5678"; a window of another document than the room's (a link,
				// or the host for a linked room) takes its link before its id, e.g. "60:1234".
				HashSet<string> ids = new HashSet<string>();
				r.Windows.ForEach(w => { ids.Add(WriteWindowId(r, w.Id, w.IsFromLinkedModel ? w.LinkedModelId : -1)); });

				winIdsString = string.Join(",", ids);
			}
			// A room loaded without its windows (a pick, as the unit names take) keeps the overridden ids it was stored with.
			else if (r.Windows.HasNoElement() && r.WinIds.HasElement())
				winIdsString = string.Join(",", new HashSet<string>(r.WinIds.Select(id => WriteWindowId(r, id, id.NativeObject as long?))));

			stringMap.Add("WindowIds", winIdsString);
		}

		/// <summary>
		/// An attached window's stored id: its element id, after its link ("60:1234") when the
		/// window is of another document than the room's (-1 for the host; null for the room's).
		/// </summary>
		private static string WriteWindowId(Room r, ID id, long? windowLinkedModelId)
		{
			// The element id is taken from the id's SessionId, which must be an ElementId.
			var elementId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(id.SessionId as ElementId);
			var roomLinkedModelId = r.IsFromLinkedModel ? r.LinkedModelId : -1;
			// A host room has -1. For example, a host room with a window in link 60 gives
			// "60:1234". A room in link 60 with a window also in link 60 gives "1234". A room in
			// link 60 with a host window (-1) gives "-1:1234".
			return windowLinkedModelId == null || windowLinkedModelId == roomLinkedModelId ? $"{elementId}" : $"{windowLinkedModelId}:{elementId}";
		}

		/// <summary>
		/// Writes one regulation's factors for one calculation type under calcTypeRegulationKey *
		/// 100 + i. It does nothing when the factors are null or lack the regulation. When the
		/// regulation is present, the calculation type must be too.
		/// </summary>
		private void WriteClimateInfo(Dictionary<Regulations, Dictionary<CalculationType, DoubleArrayWrapper>> climatefactors, IDictionary<int, double> revitDoubleMap,
			CalculationType calctype, Regulations reg, int calcTypeRegulationKey)
		{
			if (climatefactors == null || !climatefactors.ContainsKey(reg))
				return;

			var res = climatefactors[reg][calctype];
			// Every value is written. For example, five SDA EN factors go to SDAFactorsEN * 100 +
			// 0..4.
			for (var i = 0; i < res.Result.Length; i++)
				revitDoubleMap[calcTypeRegulationKey * 100 + i] = res.Result[i];
		}

		/// <summary>
		/// Fills the factors for one regulation and calculation type from the result map, using the
		/// defaults for missing keys. The factor dictionary itself must not be null.
		/// </summary>
		private void WrapClimateInfo(Dictionary<Regulations, Dictionary<CalculationType, DoubleArrayWrapper>> climatefactors, IDictionary<int, double> revitDoubleMap,
			CalculationType calctype, Regulations reg, int calcTypeRegulationKey, double[] defaultvalues)
		{
			var contains = climatefactors.ContainsKey(reg);
			var containsDouble = contains && climatefactors[reg].ContainsKey(calctype);
			// An existing wrapper is filled in place, so its Result must hold at least
			// defaultvalues.Length entries. Otherwise a new wrapper is sized to the defaults.
			var dw = contains && containsDouble
				? climatefactors[reg][calctype]
				: new DoubleArrayWrapper(new double[defaultvalues.Length]);

			for (var i = 0; i < defaultvalues.Length; i++)
				dw.Result[i] = revitDoubleMap.GetValueOrDefault(calcTypeRegulationKey * 100 + i, defaultvalues[i]);

			// A regulation seen for the first time gets a new inner dictionary. Later calls for
			// the same regulation add their calculation types to it.
			if (!contains)
			{
				climatefactors[reg] = new Dictionary<CalculationType, DoubleArrayWrapper>
				{
					{ calctype, dw }
				};
			}
			else
				climatefactors[reg][calctype] = dw;
		}
	}
}
