/*
 * Computes sunlight results for windows, rooms, quads and mesh vertices by casting rays towards
 * each sun dot of the location against the existing and proposed scenes. CalcRooms and CalcWindows
 * set up the shared state: they override the globally ignored entity type, initialize the scene,
 * cache sky illuminances and give each scenario its own sun dot list, then loop over entities and
 * collect failures in EntityErrorList. Per window, CalcAPSH takes a diagram-based path when images
 * are wanted and a scene-based ray path otherwise, and both raise per-dot seasonal weights that
 * SetRoomResults later reads. Quads and vertices go through CalcPoint, which scores against all
 * sun dots of the location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Media;

using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;

namespace DravoVan.BusinessLayer.Calculation {
	/// <summary>
	/// APSH and ASE Analysis
	/// </summary>
	internal class RayAPSHCalc : RayBriroliaCalc {
		/// <summary>
		/// True only while CalcRooms runs; it makes the per-window calculation take weight sums
		/// before and after each window, so the window's own contribution to the room can be passed
		/// to the diagram.
		/// </summary>
		protected bool calcRoom;
		/// <summary>
		/// The base calcHelper cast in Initialize, so it is only usable after Initialize has run.
		/// </summary>
		private APSHCalcHelper apshHelper;

		public RayAPSHCalc(int width, int height) :
			base(width, height) {
		}

		public override void Initialize(List<GROUPS> renderGroups) {
			base.Initialize(renderGroups);
			this.apshHelper = (APSHCalcHelper)this.calcHelper;
			this.apshHelper.commonspots = new List<SunDot>();
		}

		/// <summary>
		/// Returns -1 for an empty list, for a location without sun dots and on normal completion;
		/// it returns 0 only when aborted mid-loop.
		/// </summary>
		public override int CalcRooms(List<Room> rooms, List<GROUPS> renderGroups) {

			if (rooms.HasNoElement()) {
				return -1;
			}

			// The ignored entity type is a static shared by all calculations, so the previous
			// value is kept and restored in finally, even on early return or exception.
			int oldEntityTypeValue = AccelarateIntersect.EntityTypeToBeIgnored;
			AccelarateIntersect.EntityTypeToBeIgnored = Settings.Instance.ConfigSection.Calculation.EntityTypeToIgnore;

			try {
				//Initialize -> Create scene (Before that we need to create a PER SCENE acceleration structure!)
				Initialize(renderGroups);
				// Must run before any window is calculated, since CalcAPSH looks up the cached sky
				// illuminance.
				apshHelper.CacheSkyIllums(CalcType);
				calcRoom = true;

				if (apshHelper.SunLocation.SunlightDots.Count == 0)
					return -1;

				//create sunlight patches and generate and share luminances to each
				apshHelper.roomSunlocationsEx = apshHelper.SunLocation.SunlightDots.CloneObject();
				apshHelper.roomSunlocationsPr = apshHelper.SunLocation.SunlightDots.CloneObject();

				int roomCount = rooms.Count;

				Console.WriteLine(string.Format("{0} long {1} lat {2}\n", apshHelper.SunLocation.Location, apshHelper.SunLocation.Longitude,
					apshHelper.SunLocation.Latitude));
				Console.WriteLine("{0} Rooms...", roomCount);

				for (int i = 0; i < roomCount; i++) {
					// Abort is checked before each room; the finally block still restores the
					// shared state.
					if (Abort) {
						return 0;
					}

					Room room = rooms[i];
					// A failing room is logged and recorded, and the loop goes on with the next
					// room.
					try {
						Console.WriteLine("{0}.{1}", i + 1, room.UniqueId);
						CalcRoom(room);
					}
					catch (Exception e) {
						Console.WriteLine("{0}: {1}\n", room.UniqueId, e.Message);
						Logger.Log(e, room.UniqueId);
						this.EntityErrorList.Add(room);
					}
				}
			}
			finally {
				AccelarateIntersect.EntityTypeToBeIgnored = oldEntityTypeValue;
				calcRoom = false;
			}
			return -1;
		}

		/// <summary>
		/// Same set-up as CalcRooms, but calcRoom stays false, so no per-room weight sums are taken
		/// and commonspots is cleared for each window instead of each room.
		/// </summary>
		public override int CalcWindows(List<Window> wins, List<GROUPS> renderGroups) {
			if (wins.HasNoElement()) {
				return -1;
			}

			int oldEntityTypeValue = AccelarateIntersect.EntityTypeToBeIgnored;
			AccelarateIntersect.EntityTypeToBeIgnored = Settings.Instance.ConfigSection.Calculation.EntityTypeToIgnore;

			try {
				//Initialize -> Create scene (Before that we need to create a PER SCENE acceleration structure!)
				Initialize(renderGroups);
				apshHelper.CacheSkyIllums(CalcType);

				if (apshHelper.SunLocation.SunlightDots.Count == 0)
					return -1;

				//create sunlight patches and generate and share luminances to each
				apshHelper.roomSunlocationsEx = apshHelper.SunLocation.SunlightDots.CloneObject();
				apshHelper.roomSunlocationsPr = apshHelper.SunLocation.SunlightDots.CloneObject();

				int wincount = wins.Count;

				Console.WriteLine(string.Format("{0} long: {1} lat: {2}\n",
					apshHelper.SunLocation.Location, apshHelper.SunLocation.Longitude, apshHelper.SunLocation.Latitude));

				Console.WriteLine(string.Format("{0} Windows...", wincount));

				for (int i = 0; i < wincount; i++) {
					if (Abort) {
						return 0;
					}

					Window win = null;
					try {
						win = wins[i];

						Console.WriteLine(string.Format("{0}.{1}", i + 1, win.UniqueId));

						apshHelper.commonspots.Clear();
						CalcAPSH(win);
					}
					catch (Exception e) {
						var c = win.UniqueId + ": " + e.Message + "\n";
						Console.WriteLine(c);
						Logger.Log(c + e.StackTrace);
						this.EntityErrorList.Add(win);
					}
				}
			}
			finally {
				AccelarateIntersect.EntityTypeToBeIgnored = oldEntityTypeValue;
			}
			return -1;
		}

		/// <summary>
		/// Weights are zeroed at the start of each room, so after the window loop every dot holds
		/// the highest weight any of this room's windows gave it; a room with null Windows gets no
		/// results.
		/// </summary>
		private void CalcRoom(Room room) {
			if (room.Windows == null) {
				return;
			}

			apshHelper.commonspots.Clear();
			apshHelper.roomSunlocationsEx.ForEach(sd => {
				sd.weightSummer = 0f;
				sd.weightWinter = 0f;
			});
			apshHelper.roomSunlocationsPr.ForEach(sd => {
				sd.weightSummer = 0f;
				sd.weightWinter = 0f;
			});

			foreach (Window win in room.Windows) {
				CalcAPSH(win);
			}

			if (apshHelper.hasEx) {
				apshHelper.SetRoomResults(apshHelper.roomSunlocationsEx, room, GROUPS.EXISTING);
			}

			if (apshHelper.hasPr) {
				apshHelper.SetRoomResults(apshHelper.roomSunlocationsPr, room, GROUPS.PROPOSED);
			}
		}

		private void CalcAPSH(Window win) {
			// The sky illuminance depends on calc type, sky distribution and window normal, and
			// must be set before rendering or tracing.
			this.Raytracer.SkyIllum = apshHelper.skyIllums[SkyIlluminanceFactory.GetByCalcType(CalcType, this.SkyDistribution, win.Face.Normal)];

			double[] res = null;
			var names = win.GetBriroliaImageNames(CalcType);
			// A roof light is calculated twice, with its normal forced up and then down, and the
			// two four-value results are summed, e.g. [3,1,2,0] + [1,0,1,0] gives [4,1,3,0]; the
			// real normal is put back afterwards.
			if (win.IsRoofLight) {
				//Now down (rt TOP_XVIEWUP)
				var normal = win.Face.Normal;
				win.Face.Normal = new Vector(0.0, 1.0, 0.0);
				var res1 = CalcAPSH(win, names[0]);

				win.Face.Normal = new Vector(0.0, -1.0, 0.0);
				var res2 = CalcAPSH(win, names[1]);

				//sum it
				res = res1.Zip(res2, (x, y) => x + y).ToArray();

				//restore
				win.Face.Normal = normal;
			}
			else {
				res = CalcAPSH(win, names[0]);
			}

			//set
			apshHelper.SetWindowResults(win, res);
		}

		/// <summary>
		/// Returns two values for existing followed by two for proposed; a scenario that is not
		/// present keeps -1 in both of its slots.
		/// </summary>
		private double[] CalcAPSH(Window win, string diagramName) {
			//Image
			int[] exraydata = null;
			int[] prraydata = null;
			Bitmap exray = null;
			Bitmap prray = null;
			// Sloped faces never get a diagram, so their result always comes from the scene-based
			// path without Brirolia.
			bool generateImage = apshHelper.WithImage && !win.Face.IsSlope();

			double[] exResult = new double[2] { -1.0, -1.0 };
			double[] prResult = new double[2] { -1.0, -1.0 };
			// Stay -1 unless calcRoom is set; otherwise they hold how much this window raised the
			// room's total dot weight, e.g. a dot at 0.4 lifted to 1.0 adds 0.6.
			double commonExSunDotIllum = -1.0;
			double commonPrSunDotIllum = -1.0;

			if (apshHelper.hasEx) {
				double sum = 0.0;
				if (calcRoom) {
					sum = apshHelper.roomSunlocationsEx.Sum(s => s.weightSummer + s.weightWinter);
				}
				if (generateImage) {
					//Generate Image
					this.CalcWindow(win, GROUPS.EXISTING);
					exResult = apshHelper.GetSunlightResultWithBrirolia(apshHelper.roomSunlocationsEx, win.Face.Normal.Angle2D, this.Raytracer.SkyIllum, this.Raytracer.Data, this.Raytracer.Backcolor);

					exraydata = (int[])this.Raytracer.Data.Clone();

					exray = apshHelper.imageHelper.CreateImage(this.Raytracer.Data, this.Raytracer.BackgroundData, this.Raytracer.Backcolor,
						false, PixelFormat.Format32bppArgb, apshHelper.hasEx && apshHelper.hasPr, true);
				}
				else {
					//result is without brirolia! it is scene based
					//shared btw ray & radiance algorithms!
					this.Raytracer.Scene = CalculationBll.ExistingScene;
					exResult = GetSunlightResultWithoutBrirolia(apshHelper.roomSunlocationsEx, win.Face.Normal.ToLightVector(), win.CalcPoint.ToLightVector(), this.Raytracer);
				}

				if (calcRoom) {
					commonExSunDotIllum = (apshHelper.roomSunlocationsEx.Sum(s => s.weightSummer + s.weightWinter) - sum);
				}
			}

			if (apshHelper.hasPr) {
				double sum = 0.0;
				if (calcRoom) {
					sum = apshHelper.roomSunlocationsPr.Sum(s => s.weightSummer + s.weightWinter);
				}
				if (generateImage) {
					//Generate Image
					this.CalcWindow(win, GROUPS.PROPOSED);
					prResult = apshHelper.GetSunlightResultWithBrirolia(apshHelper.roomSunlocationsPr, win.Face.Normal.Angle2D, this.Raytracer.SkyIllum, this.Raytracer.Data, this.Raytracer.Backcolor);
					prraydata = (int[])this.Raytracer.Data.Clone();

					prray = apshHelper.imageHelper.CreateImage(this.Raytracer.Data, this.Raytracer.BackgroundData, this.Raytracer.Backcolor,
						false, PixelFormat.Format32bppArgb, false, true);
				}
				else {
					this.Raytracer.Scene = CalculationBll.ProposedScene;
					prResult = GetSunlightResultWithoutBrirolia(apshHelper.roomSunlocationsPr, win.Face.Normal.ToLightVector(), win.CalcPoint.ToLightVector(), this.Raytracer);
				}

				if (calcRoom) {
					commonPrSunDotIllum = (apshHelper.roomSunlocationsPr.Sum(s => s.weightSummer + s.weightWinter) - sum);
				}
			}

			// Runs only on the image path; exray or prray is still null when its scenario is
			// absent.
			if (generateImage) {
				//Merge Images and Save them...
				apshHelper.MergeAndSaveImage(win, exray, prray, exraydata, prraydata, exResult, prResult, commonExSunDotIllum, commonPrSunDotIllum, diagramName,
					this.Raytracer.Backcolor, this.Raytracer.SkyIllum);
			}
			return new double[4] { exResult[0], exResult[1], prResult[0], prResult[1] };
		}

		/// <summary>
		/// calcs sunlight result for given dots, only those dots which face the test object face are counted
		/// </summary>
		/// <param name="sundots">sky dots</param>
		/// <param name="normal">test object normal</param>
		/// <param name="vp">viewpoint</param>
		/// <returns></returns>
		private double[] GetSunlightResultWithoutBrirolia(List<SunDot> sundots, LightVector normal, LightVector vp, BriroliaRender raycaster, string entIdToBeIgnored = "?") {
			double resultSummer = 0.0;
			double resultWinter = 0.0;
			if (sundots == null) {
				throw new Exception("No sun dots to load for this location and date.");
			}

			foreach (SunDot s in sundots) {
				// Each dot gives one ray from the viewpoint, with the dot's horizontal angle
				// turned into the ray's by the 1.5π offset and its vertical angle used as is.
				var r = LightRay.CreateRay(vp, 1.5 * Math.PI - s.Ha, s.Va);

				//All Calculations should be converted in sunlightvector direction
				if (r.Dir.Dot(normal) < 0) {
					//skipped due the hit back face culling!
					//no hit on faces on which sunlight falls!
					continue;
				}

				// The transparency render may change the hit through ref; only a ray with no hit
				// left afterwards counts as sunlit.
				ISect tmphit = raycaster.Scene.TraceFirst(r);

				LightVector4 hitResult = raycaster.RenderTriangleWithTransparency(ref tmphit);

				double sunlightRes = 0.0;
				if (ISect.IsNull(tmphit)) {
					// A W strictly between 0 and 1 lets part of the light through, e.g. W = 0.3
					// gives 0.7; any other W counts as full light.
					if (!(hitResult.W > 0.0 && hitResult.W < 1.0)) {
						//full light the wn is not in front of the face but its glass allow sun light to get into the room
						//this sunlight also should be visualized
						sunlightRes = 1.0;
					}
					else {
						sunlightRes = 1.0 - hitResult.W;
					}
				}

				if (sunlightRes > 0.0) {
					// Only the exact season string "SummerDot" counts as summer; every other value
					// is booked as winter.
					if (s.Season == "SummerDot") {
						resultSummer += sunlightRes;
						// Each dot keeps the highest weight of the room's windows, as with diagrams.
						s.weightSummer = Math.Max(s.weightSummer, (float)sunlightRes);
					}
					else {
						resultWinter += sunlightRes;
						s.weightWinter = Math.Max(s.weightWinter, (float)sunlightRes);
					}
				}
			}
			// Raw sums of per-dot fractions, not yet normalized or scaled to hours.
			return new double[2] { resultSummer, resultWinter };
		}

		protected override void CalcQuad(Quad q, BriroliaRender raycaster) {
			// Slot layout: 0 existing total, 1 proposed total, 2 their ratio, 3 existing winter, 4
			// proposed winter, 5 winter ratio; -1 marks a scenario that is not present.
			q.Results = new double[] { -1.0, -1.0, -1.0, -1.0, -1.0, -1.0 };
			if (apshHelper.hasEx) {
				var r = CalcPoint(q.Face.Centre, q.Face.Normal.ToLightVector(), GROUPS.EXISTING, raycaster);
				q.Results[0] = r[0];
				q.Results[3] = r[1];
			}
			if (apshHelper.hasPr) {
				var r = CalcPoint(q.Face.Centre, q.Face.Normal.ToLightVector(), GROUPS.PROPOSED, raycaster);
				q.Results[1] = r[0];
				q.Results[4] = r[1];
			}
			if (apshHelper.hasEx && apshHelper.hasPr) {
				var ratio = Helper.Ratio(q.Results[1], q.Results[0], 2);
				// An infinite or NaN ratio, e.g. from an existing result of 0, is stored as 1.
				if (Double.IsInfinity(ratio) || Double.IsNaN(ratio))
					ratio = 1;
				q.Results[2] = ratio;

				ratio = Helper.Ratio(q.Results[4], q.Results[3], 2);
				if (Double.IsInfinity(ratio) || Double.IsNaN(ratio))
					ratio = 1;
				q.Results[5] = ratio;
			}
		}

		/// <summary>
		/// Same slot layout and ratio handling as CalcQuad, using the vertex point and normal.
		/// </summary>
		protected override void CalcMeshVertices(Vertex v, BriroliaRender raycaster) {
			v.Results = new double[] { -1.0, -1.0, -1.0, -1.0, -1.0, -1.0 };
			if (apshHelper.hasEx) {
				var r = CalcPoint(v.Point, v.Normal, GROUPS.EXISTING, raycaster);
				v.Results[0] = r[0];
				v.Results[3] = r[1];
			}
			if (apshHelper.hasPr) {
				var r = CalcPoint(v.Point, v.Normal, GROUPS.PROPOSED, raycaster);
				v.Results[1] = r[0];
				v.Results[4] = r[1];
			}
			if (apshHelper.hasEx && apshHelper.hasPr) {
				var ratio = Helper.Ratio(v.Results[1], v.Results[0], 2);
				if (Double.IsInfinity(ratio) || Double.IsNaN(ratio))
					ratio = 1;
				v.Results[2] = ratio;

				ratio = Helper.Ratio(v.Results[4], v.Results[3], 2);
				if (Double.IsInfinity(ratio) || Double.IsNaN(ratio))
					ratio = 1;
				v.Results[5] = ratio;
			}
		}

		private double[] CalcPoint(Point3D position, LightVector direction, GROUPS gr, BriroliaRender raycaster) {
			double[] result = new double[2];

			//No Rendering Local Coord System Direction should be passed as argument
			//Earth Global Coord matters
			raycaster.Scene = gr == GROUPS.EXISTING ? CalculationBll.ExistingScene : CalculationBll.ProposedScene;

			LightVector viewPoint = position.ToLightVector();
			// The viewpoint is moved 0.001 along the normal and then adjusted with 0.1 for back
			// faces, so rays do not start on the surface itself.
			viewPoint = AdjustViewPointForBackFaces(viewPoint.Extent(direction, 0.001), direction, 0.1, raycaster.Scene);

			//RSH is advanced version of APSH: score always should be calced relative to all skydots! not vertical dots! there fore we need GetSunlightResultWithoutBrirolia!
			double[] tmpSunlight = GetSunlightResultWithoutBrirolia(apshHelper.SunLocation.SunlightDots, direction,
				viewPoint, raycaster);

			// With weather data the result is a fraction of all dots, e.g. 30 lit out of 120 gives
			// 0.25; otherwise the sum is scaled by facadeResultMultiplier into hours; result[1]
			// takes only the winter sum.
			result[0] = apshHelper.apshWeatherData ? (tmpSunlight[0] + tmpSunlight[1]) / apshHelper.SunLocation.SunlightDots.Count : //ratio 0 - 1
				 (tmpSunlight[0] + tmpSunlight[1]) * apshHelper.facadeResultMultiplier;//hour
			result[1] = apshHelper.apshWeatherData ? tmpSunlight[1] / apshHelper.SunLocation.SunlightDots.Count : //ratio 0 - 1
				                        tmpSunlight[1] * apshHelper.facadeResultMultiplier;//hour
			return result;
		}

	}
}
