/*
 * Computes annual direct sunlight exposure per room. The integrator is limited to a path length of
 * 1, and for each room and group it is initialized, given targets and the room id, then run over
 * the room's area grid points.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;

namespace DravoVan.BusinessLayer.Calculation {
	/// <summary>
	/// Annual sunlight exposure with a single pass (path length 1)
	/// </summary>
	internal class RayASECalc : ClimateDaylightCalc {
		/// <summary>
		/// Passed as the sky patch count to the annual calculation.
		/// </summary>
		private int tregenzaSkypatches = 6;
		public RayASECalc(RaytracingMethod method, CalculationType calctype, Regulations regulation) : base(method, calctype, regulation) {
			this.Integrator.PathLength = 1;
		}

		public RayASECalc(int width, int height, Regulations regulation, CalculationType calcType)
			: base(width, height, regulation, calcType) {
			//use pathtracing
			this.Integrator.PathLength = 1;
		}

		protected override void CalcRoom(Room room, GROUPS gr) {

			InitializeIntegrator(gr);

			// Targets are sized by the second dimension of skyVectorsDirect6.
			CalcRegulation.SetTragetsBy(room, CalcRegulation.skyVectorsDirect6.GetLength(1));
			this.Integrator.Tag = room.UniqueId;

			this.Integrator.ComputeAnnualDirectIlluminance(room.AreaGridPoints, null, gr, tregenzaSkypatches, CalcRegulation);
		}
	}
}
