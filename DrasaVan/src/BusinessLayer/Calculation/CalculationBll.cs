/*
 * Base for calculation engines. It holds the image size, job and model names, an entity error
 * list, events, an abort flag and a raytracer. Its virtual entry points return 0, null or -1 until
 * a subclass overrides them. The existing and proposed scenes are static, so every instance shares
 * them. Setting BllObject also links the business object back to this calculation.
 */
namespace DrasaVan.BusinessLayer.Calculation
{
	using System.Collections.Generic;

	using static BridaNex.Helper;

	using DrasaVan.DataAccessLayer.Framework;
	using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
	using DrasaVan.Notification;

    public class CalculationBll
    {
        protected static int entityIndex;

		public int Width { get; set; }

		public int Height { get; set; }

		public string JobFolder { get; set; }

		public string ModelName { get; set; }

		public List<ComputableEntity> EntityErrorList { get; set; }

		public Events Events { get; set; }

		public bool WaldImgSaveLockNeeded = true;

        public bool Abort { get; set; }

		public BriroliaRender Raytracer { get; set; }

		public SkyType SkyDistribution { get; set; }

		public CalculationType CalcType { get; set; }

		protected BllBase bllObject;

        public BllBase BllObject
		{
			get
			{
				return this.bllObject;
			}

			set
			{
				this.bllObject = value;
				// This back-link lets the business object reach this calculation. Assigning null
				// throws here.
				this.bllObject.CalcBll = this;
			}
		}

		public static AccelarateIntersect ExistingScene;

		public static AccelarateIntersect ProposedScene;

		public CalculationBll(int width, int height)
        {
            this.Width = width;
            this.Height = height;
			this.Events = new Events();
			this.EntityErrorList = new List<ComputableEntity>();
		}

		public virtual int CalcWindows(List<Window> wins, List<GROUPS> renderGroups) { return 0; }
		public virtual int CalcRooms(List<Room> rooms, List<GROUPS> renderGroups) { return 0; }
		public virtual object CalcRoomPoint(Room room, GridPoint gp, GROUPS gr) { return null; }
		public virtual int CalcAmenities(List<Amenity> amenities, List<GROUPS> renderGroups) { return 0; }
		public virtual double CalcPoint(Point3D position, LightVector direction, GROUPS gr, System.Random rand = null, BriroliaRender raycaster = null) { return -1; }
		public virtual void ProcessResult(Room room, GROUPS gr, object options) { }
		public virtual void CalcFacade(List<Mesh> meshes, List<GROUPS> gr, bool vertexCalculation, double skySubdivAng = 5) { }
		public virtual void Dispose() { }

		/// <summary>
		/// Casts a ray from the view point along the normal. If it hits geometry closer than dist,
		/// the point moves to the hit and is pushed 0.001 along the normal; otherwise it is
		/// returned unchanged. For example, a hit 0.02 away with dist 0.05 returns the hit position
		/// plus 0.001 along the normal.
		/// </summary>
		protected LightVector AdjustViewPointForBackFaces(LightVector viewPoint, LightVector normal, double dist, AccelarateIntersect scene)
		{
			LightRay r = new LightRay(viewPoint, normal, 0);
			r.Dir.Normalize();
			var isect = scene.Trace(r, false, false, false, true, "-1");
			if (!ISect.IsNull(isect))
            {
				if ((isect.Position - viewPoint).Length() < dist)
				{
					viewPoint = isect.Position;
					viewPoint = viewPoint.Extent(normal, 0.001);
				}
			}
			return viewPoint;
		}

		public virtual void LoadScene(ModelDetails md)
		{
			AccelerateBll accBll = new AccelerateBll();
			accBll.LoadScene(md, true);
		}
	}
}
