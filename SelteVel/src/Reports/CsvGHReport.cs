/*
 * Builds the column layouts for two CSV reports by overriding base-class hooks. Each method lists
 * ColumnInfo entries, each with a position, a numeric id and a label, and adds them in that order
 * to csvGenerator.HeaderRow. In self-test mode, some of those columns are removed by id
 * afterwards.
 */
using System;
using System.Collections.Generic;
using BridaNex;

namespace SelteVel.Reports
{
	class CsvGHReport : CsvReport
	{
		#region Methods
		protected override void DefineVSCColumnHeaders()
		{
			List<ColumnInfo> columnInfo = new List<ColumnInfo>();

			// Starting at -1 makes each ++t hand out consecutive positions from 0, so the ten
			// columns here get positions 0 to 9 in the order they are added.
			int t = -1;

			columnInfo.Add(new ColumnInfo(++t, 1, "Building"));

			columnInfo.Add(new ColumnInfo(++t, 2, "Floor"));

			columnInfo.Add(new ColumnInfo(++t, 7, "Window Ref"));

			columnInfo.Add(new ColumnInfo(++t, 600, "Vsc Scenario base"));

			columnInfo.Add(new ColumnInfo(++t, 601, "Vsc Scenario2"));

			columnInfo.Add(new ColumnInfo(++t, 602, "Scenario2/Scenario1"));

			columnInfo.Add(new ColumnInfo(++t, 604, "Meets TALDETEC Criteria"));

			columnInfo.Add(new ColumnInfo(++t, 9, "Window Orientation"));

			columnInfo.Add(new ColumnInfo(++t, 606, "Calculation Date"));

			columnInfo.Add(new ColumnInfo(++t, 607, "Version"));


			// Columns reach the header row only after the whole list is built, and they are added
			// in list order.
			columnInfo.ForEach(ci =>
			{
				csvGenerator.HeaderRow.Add(ci.ColumnName, ci);
			});

			// In self-test mode, ids 600 and 602 are removed after being added, which leaves eight
			// columns.
			if (SelfTest)
			{
				csvGenerator.HeaderRow.Remove(600);

				csvGenerator.HeaderRow.Remove(602);
			}
		}

		protected override void DefineAPSHColumnHeaders()
		{
			List<ColumnInfo> columnInfo = new List<ColumnInfo>();

			// The same -1 start gives the thirteen columns positions 0 to 12.
			int t = -1;

			columnInfo.Add(new ColumnInfo(++t, 1, "Building"));

			columnInfo.Add(new ColumnInfo(++t, 2, "Floor"));

			columnInfo.Add(new ColumnInfo(++t, 7, "Window Ref"));

			columnInfo.Add(new ColumnInfo(++t, 700, "Annual Ex"));

			columnInfo.Add(new ColumnInfo(++t, 701, "Annual Pr"));

			columnInfo.Add(new ColumnInfo(++t, 702, "Pr/Ex"));

			columnInfo.Add(new ColumnInfo(++t, 704, "Meets TALDETEC Criteria"));

			columnInfo.Add(new ColumnInfo(++t, 1000, "Winter Ex"));

			columnInfo.Add(new ColumnInfo(++t, 1001, "Winter Pr"));

			columnInfo.Add(new ColumnInfo(++t, 1002, "Pr/Ex"));

			// Winter columns reuse the label "Pr/Ex" and "Meets TALDETEC Criteria"; only the ids 1002
			// and 1004 tell them apart from the annual columns.
			columnInfo.Add(new ColumnInfo(++t, 1004, "Meets TALDETEC Criteria"));

			columnInfo.Add(new ColumnInfo(++t, 706, "Calculation Date"));

			columnInfo.Add(new ColumnInfo(++t, 707, "Version"));

			columnInfo.ForEach(ci =>
			{
				csvGenerator.HeaderRow.Add(ci.ColumnName, ci);
			});

			// Self-test drops ids 700, 702, 1000 and 1002, which are the annual and winter Ex
			// columns and both Pr/Ex ratios.
			if (SelfTest)
			{
				csvGenerator.HeaderRow.Remove(700);

				csvGenerator.HeaderRow.Remove(702);

				csvGenerator.HeaderRow.Remove(1000);

				csvGenerator.HeaderRow.Remove(1002);
			}
		}
		#endregion
	}
}
