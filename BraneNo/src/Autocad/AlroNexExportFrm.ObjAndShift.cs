// Missing from the shipped files: the two steps AlroNexExportFrm calls and does not hold, written
// from their callers (the OBJ export of each chosen group, the shift of the main scenario) and the
// files the export writes beside them (ProjectInfoJSON's ShiftCoordinate "(X=..,Y=..,Z=..)").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace BraneNo.Autocad
{
	public partial class AlroNexExportFrm
	{
		/// <summary>
		/// Writes the triangles of a model group to {model}_{group}.obj in the export folder, shifted
		/// like the JSON results, one object per source entity (its tag). Entities whose handle is the
		/// handle of a window exported with its results are left out, as the viewer draws those.
		/// </summary>
		private void AlroNexExportGroupToObj(GROUPS group, HashSet<string> windowHandleIds, Point3D shiftCoordinate)
		{
			try
			{
				var ents = new TriangulateBll().Triangulate(uiBase.GroupBll.GetEntities(group.ToString()).Where(id => !windowHandleIds.Contains(id.HandleId)).ToArray(), null, MaterialLibrary.Instance, shiftCoordinate);
				if (ents == null || ents.Count == 0)
					return;
				var obj = new StringBuilder();
				int vertexCount = 0;
				foreach (var byTag in ents.OfType<LightTriangle>().Where(t => !windowHandleIds.Contains(t.Tag ?? "")).GroupBy(t => t.Tag ?? ""))
				{
					obj.AppendLine("o " + (string.IsNullOrEmpty(byTag.Key) ? group.ToString() : byTag.Key));
					foreach (var tri in byTag)
					{
						foreach (var p in new[] { tri.P0, tri.P1, tri.P2 })
							obj.AppendLine(string.Format(CultureInfo.InvariantCulture, "v {0:F6} {1:F6} {2:F6}", p.X, p.Y, p.Z));
						obj.AppendLine($"f {vertexCount + 1} {vertexCount + 2} {vertexCount + 3}");
						vertexCount += 3;
					}
				}
				File.WriteAllText(Path.Combine(alroNexFolder, $"{uiBase.EntityBll.ModelName}_{group}.obj"), obj.ToString());
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show($"Error occurred when exporting {group} group " + ex.Message);
			}
		}

		/// <summary>
		/// Takes the shift of the main scenario drawing from the project info its own AlroNex export
		/// wrote, so every scenario is exported in the same coordinates.
		/// </summary>
		private void SetShiftCoordinateFromMainScenario()
		{
			var name = Path.GetFileNameWithoutExtension(mainScenarioForShiftCoordinate);
			var projectInfoFile = Path.Combine(Path.GetDirectoryName(mainScenarioForShiftCoordinate), name + "-AlroNexExports", name + "_ProjectInfo.json");
			if (!File.Exists(projectInfoFile))
				throw new Exception("Export the main scenario first: " + projectInfoFile + " not found.");
			var m = Regex.Match(File.ReadAllText(projectInfoFile), @"X=(-?[\d.]+),Y=(-?[\d.]+),Z=(-?[\d.]+)");
			if (!m.Success)
				throw new Exception("No shift coordinate in " + projectInfoFile);
			shiftCoordinate = new Point3D(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture));
		}
	}
}
