/*
 * Builds the per-facade CSV sections for three calculation kinds: SE rating bands, amenity lit
 * area and solar values split by legend band. Each method first registers header columns in
 * csvGenerator.HeaderRow under numeric keys, using a running counter for their positions. It then
 * orders the service details by padded model group and skips any without meshes. For each
 * remaining facade it writes one row through StartCurrentDataRow, AddDataToColumn and
 * AppendCurrentDataRow. When NeighbourTest is set, existing-scenario columns are added ahead of
 * the proposed ones, and the keys passed to AddDataToColumn are the header keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace SelteVel.Reports {
    public partial class CsvReport : CsvBase {
        private void CreateSEFacadeReport( List<ServiceDetails> ServiceDetailMeshesForReport ) {
            // Starting at -1 makes the first ++counter give position 0, so positions follow the
            // order columns are added rather than their keys. For example, without NeighbourTest,
            // key 60 lands at position 3.
            int counter = -1;
            CalculationResults results = CalculationResults.GetInstance( CalculationType.SE, Regulations.BREEAM, "meter" );
            if( NeighbourTest ) {
                // This extra header line is a row of commas that places each group title over its
                // block of band columns, so it must stay in step with the column layout below.
                csvGenerator.AppendRowToHeader( ",, , SE Existing Rating,,,,,, , SE Proposed Rating,,,,,," );
            } else {
                csvGenerator.AppendRowToHeader( ",, , SE Proposed Rating,,,,,," );
            }
            csvGenerator.HeaderRow.Add( 51, new ColumnInfo( ++counter, 51, "Facade Name" ) );
            csvGenerator.HeaderRow.Add( 52, new ColumnInfo( ++counter, 52, "Facade Area" ) );
            csvGenerator.HeaderRow.Add( 70, new ColumnInfo( ++counter, 70, "" ) );
            if( NeighbourTest ) {
                csvGenerator.HeaderRow.Add( 53, new ColumnInfo( ++counter, 53, "Minimum Area" ) );
                csvGenerator.HeaderRow.Add( 54, new ColumnInfo( ++counter, 54, "Minimum % of Area" ) );
                csvGenerator.HeaderRow.Add( 55, new ColumnInfo( ++counter, 55, "Medium Area" ) );
                csvGenerator.HeaderRow.Add( 56, new ColumnInfo( ++counter, 56, "Medium % of Area" ) );
                csvGenerator.HeaderRow.Add( 57, new ColumnInfo( ++counter, 57, "High Area" ) );
                csvGenerator.HeaderRow.Add( 58, new ColumnInfo( ++counter, 58, "High % of Area" ) );
                csvGenerator.HeaderRow.Add( 59, new ColumnInfo( ++counter, 59, "" ) );
            }
            csvGenerator.HeaderRow.Add( 60, new ColumnInfo( ++counter, 60, "Minimum Area" ) );
            csvGenerator.HeaderRow.Add( 61, new ColumnInfo( ++counter, 61, "Minimum % of Area" ) );
            csvGenerator.HeaderRow.Add( 62, new ColumnInfo( ++counter, 62, "Medium Area" ) );
            csvGenerator.HeaderRow.Add( 63, new ColumnInfo( ++counter, 63, "Medium % of Area" ) );
            csvGenerator.HeaderRow.Add( 64, new ColumnInfo( ++counter, 64, "High Area" ) );
            csvGenerator.HeaderRow.Add( 65, new ColumnInfo( ++counter, 65, "High % of Area" ) );
            // OrderBy followed by ToList builds a new list, so only this method's copy is
            // reordered and the caller's list keeps its order.
            ServiceDetailMeshesForReport = ServiceDetailMeshesForReport.OrderBy( sd => sd.ModelGroup.PadNumbers() ).ToList();
            foreach( ServiceDetails sd in ServiceDetailMeshesForReport ) {
                List<Mesh> meshes = sd.Meshes;
                // A facade with no meshes gets no row at all.
                if( meshes.HasNoElement() ) {
                    continue;
                }
                // The summed surface area is the denominator for every percentage column in the
                // row.
                double totalArea = meshes.Sum( m => m.SurfaceArea );
                StartCurrentDataRow();
                AddDataToColumn( 51, sd.ModelGroup );
                AddDataToColumn( 52, CreateString( totalArea, 0, "N/R", format ) );
                AddDataToColumn( 70, "" );
                // The three thresholds 1.5, 3 and 4 each produce their own ResultDetails from the
                // same meshes. Only the threshold differs between the three calls.
                const double minTargetRatio = 1.5;
                ResultDetails minRes = GetResultsArea( meshes, sd.VertexCalculation, totalArea, minTargetRatio, -1, 0, 1, 2 );
                const double medTargetRatio = 3;
                ResultDetails medRes = GetResultsArea( meshes, sd.VertexCalculation, totalArea, medTargetRatio, -1, 0, 1, 2 );
                const double highTargetRatio = 4;
                ResultDetails highRes = GetResultsArea( meshes, sd.VertexCalculation, totalArea, highTargetRatio, -1, 0, 1, 2 );
                if( NeighbourTest ) {
                    AddDataToColumn( 53, CreateString( minRes.Existing, 0, "N/A", format ) );
                    // The P2 format shows a fraction as a percentage with two decimals, so a ratio
                    // of 0.25 prints as about 25.00 %.
                    AddDataToColumn( 54, CreateString( minRes.Existing.Ratio( totalArea ), 0, "N/A", "P2" ) );
                    AddDataToColumn( 55, CreateString( medRes.Existing, 0, "N/A", format ) );
                    AddDataToColumn( 56, CreateString( medRes.Existing.Ratio( totalArea ), 0, "N/A", "P2" ) );
                    AddDataToColumn( 57, CreateString( highRes.Existing, 0, "N/A", format ) );
                    AddDataToColumn( 58, CreateString( highRes.Existing.Ratio( totalArea ), 0, "N/A", "P2" ) );
                    AddDataToColumn( 59, "" );
                }
                // Proposed columns are written whether or not NeighbourTest is set, matching the
                // header columns that are always registered.
                AddDataToColumn( 60, CreateString( minRes.Proposed, 0, "N/A", format ) );
                AddDataToColumn( 61, CreateString( minRes.Proposed.Ratio( totalArea ), 0, "N/A", "P2" ) );
                AddDataToColumn( 62, CreateString( medRes.Proposed, 0, "N/A", format ) );
                AddDataToColumn( 63, CreateString( medRes.Proposed.Ratio( totalArea ), 0, "N/A", "P2" ) );
                AddDataToColumn( 64, CreateString( highRes.Proposed, 0, "N/A", format ) );
                AddDataToColumn( 65, CreateString( highRes.Proposed.Ratio( totalArea ), 0, "N/A", "P2" ) );
                AppendCurrentDataRow();
            }
        }

        private void CreateAmenityFacadeReport( List<ServiceDetails> ServiceDetailMeshesForReport ) {
            // The counter restarts at -1, so this report's column positions start again from 0.
            int counter = -1;
            CalculationResults results = CalculationResults.GetInstance( CalculationType.AMENITY, Regulations.BREEAM, "meter" );
            csvGenerator.HeaderRow.Add( 51, new ColumnInfo( ++counter, 51, "Facade Name" ) );
            csvGenerator.HeaderRow.Add( 52, new ColumnInfo( ++counter, 52, "Facade Area" ) );
            if( NeighbourTest ) {
                csvGenerator.HeaderRow.Add( 300, new ColumnInfo( ++counter, 300, "Lit Area Existing" ) );
                csvGenerator.HeaderRow.Add( 309, new ColumnInfo( ++counter, 309, "Lit Area Existing %" ) );
            }
            csvGenerator.HeaderRow.Add( 301, new ColumnInfo( ++counter, 301, "Lit Area Proposed" ) );
            csvGenerator.HeaderRow.Add( 310, new ColumnInfo( ++counter, 310, "Lit Area Proposed %" ) );
            if( NeighbourTest ) {
                csvGenerator.HeaderRow.Add( 302, new ColumnInfo( ++counter, 302, "Proposed/Existing" ) );
            }
            // The amenity pass factor comes from the TALDETEC amenity criterion, and the ratio target
            // comes from the criterion results for this calculation type.
            double passFactor = ( (AMENITYBRECriterion)(object)results.Criterion ).PassFactor;
            // passFactor and targetRatio go to GetResultsArea in the slots where the SE report
            // passes its threshold and -1. The direct cast to AMENITYBRECriterion throws
            // InvalidCastException if the criterion is any other type.
            double targetRatio = results.Criterion.RatioTarget;
            ServiceDetailMeshesForReport = ServiceDetailMeshesForReport.OrderBy( sd => sd.ModelGroup.PadNumbers() ).ToList();
            foreach( ServiceDetails sd in ServiceDetailMeshesForReport ) {
                List<Mesh> meshes = sd.Meshes;
                if( meshes.HasNoElement() ) {
                    continue;
                }
                // The summed area is the denominator for the two lit-area percentage columns.
                double totalArea = meshes.Sum( m => m.SurfaceArea );
                ResultDetails result = GetResultsArea( meshes, sd.VertexCalculation, totalArea, passFactor, targetRatio, 0, 1, 2 );
                StartCurrentDataRow();
                AddDataToColumn( 51, sd.ModelGroup );
                AddDataToColumn( 52, CreateString( totalArea, 0, "N/R", format ) );
                AddDataToColumn( 300, CreateString( result.Existing, 0, "N/R", format ) );
                AddDataToColumn( 309, CreateString( result.Existing.Ratio( totalArea ), 0, "N/R", "P2" ) );
                AddDataToColumn( 301, CreateString( result.Proposed, 0, "N/R", format ) );
                AddDataToColumn( 310, CreateString( result.Proposed.Ratio( totalArea ), 0, "N/R", "P2" ) );
                // With doubles, an Existing of zero gives infinity or NaN here rather than an
                // exception, and CreateString handles whatever comes out.
                AddDataToColumn( 302, CreateString( result.Proposed / result.Existing, 0, "N/A", format ) );
                AppendCurrentDataRow();
            }
        }

        private void CreateSolarFacadeReport( List<ServiceDetails> ServiceDetailMeshesForReport ) {
            int counter = -1;
            LegendMode legendMode = LegendSettings.Instance.LegendMode;
            // legendMode is passed by ref, so this call may change it.
            LegendInfo legend = LegendSettings.Instance.GetCalcTypeActiveLegendInfo( CalculationType.Solar, ref legendMode );
            FacadeBll facadeBll = new FacadeBll();
            // If the active solar legend has no band values, a two-band default built from the
            // configured minimum and maximum solar values is used instead.
            if( legend.Values.HasNoElement() ) {
                legend.Values = new List<LegendColors> {
                    new LegendColors { ExPrValue = Settings.Instance.ConfigSection.Facade.SolarMinValue },
                    new LegendColors { ExPrValue = Settings.Instance.ConfigSection.Facade.SolarMaxValue }
                };
            }
            // This gives one comma fewer than the number of bands. With five bands there are four
            // commas, so each group title is followed by enough empty cells to span its band
            // columns.
            string bandSpacerCommas = string.Join( "", Enumerable.Repeat( ",", legend.Values.Count - 1 ).ToArray() );
            if( NeighbourTest ) {
                csvGenerator.AppendRowToHeader( ",,, Mean Solar Value(KWh/m2), , , % of Existing Area with Solar values (KWh/m2), "
                                                + bandSpacerCommas + " , % of Proposed Area with Solar values (KWh/m2), " + bandSpacerCommas );
            } else {
                csvGenerator.AppendRowToHeader( ",,, Mean Solar Value(KWh/m2) , , % of Proposed Area with Solar values (KWh/m2), " + bandSpacerCommas );
            }
            csvGenerator.HeaderRow.Add( 51, new ColumnInfo( ++counter, 51, "Facade Name" ) );
            csvGenerator.HeaderRow.Add( 52, new ColumnInfo( ++counter, 52, "Facade Area" ) );
            csvGenerator.HeaderRow.Add( 53, new ColumnInfo( ++counter, 53, "Facade Inclination (Degrees)" ) );
            if( NeighbourTest ) {
                csvGenerator.HeaderRow.Add( 54, new ColumnInfo( ++counter, 54, "Existing" ) );
            }
            csvGenerator.HeaderRow.Add( 55, new ColumnInfo( ++counter, 55, "Proposed" ) );
            csvGenerator.HeaderRow.Add( 56, new ColumnInfo( ++counter, 56, "" ) );
            // Band columns take keys from 57 upward. With NeighbourTest and five bands, the
            // existing bands use 57–61, the spacer uses 62 and the proposed bands use 63–67.
            // Without NeighbourTest, the proposed bands use 57–61.
            int counterHeader = 56;
            if( NeighbourTest ) {
                for( int i = 0; i < legend.Values.Count; i++ ) {
                    LegendColors lc = legend.Values[i];
                    // Each band is labelled from its value up to the next one, and the last band
                    // is open-ended. For example, values 0, 200 and 400 give "0 to 200", "200 to
                    // 400" and ">= 400".
                    string bandHeader = i < legend.Values.Count - 1
                                               ? $"{lc.ExPrValue} to {legend.Values[i + 1].ExPrValue}"
                                               : $">= {lc.ExPrValue}";
                    csvGenerator.HeaderRow.Add( ++counterHeader, new ColumnInfo( ++counter, counterHeader, bandHeader ?? "" ) );
                }
                csvGenerator.HeaderRow.Add( ++counterHeader, new ColumnInfo( ++counter, counterHeader, "" ) );
            }
            for( int i = 0; i < legend.Values.Count; i++ ) {
                LegendColors lc = legend.Values[i];
                string bandHeader = i < legend.Values.Count - 1
                                           ? $"{lc.ExPrValue} to {legend.Values[i + 1].ExPrValue}"
                                           : $">= {lc.ExPrValue}";
                csvGenerator.HeaderRow.Add( ++counterHeader, new ColumnInfo( ++counter, counterHeader, bandHeader ?? "" ) );
            }
            // A single lock object is shared by every quad-based percentage call in this report.
            object enumSync = new object();
            ServiceDetailMeshesForReport = ServiceDetailMeshesForReport.OrderBy( sd => sd.ModelGroup.PadNumbers() ).ToList();
            foreach( ServiceDetails sd in ServiceDetailMeshesForReport ) {
                List<Mesh> meshes = sd.Meshes;
                if( meshes.HasNoElement() ) {
                    continue;
                }
                double totalArea = meshes.Sum( m => m.SurfaceArea );
                double[] average = new double[2];
                // Index 0 holds the existing mean and index 1 the proposed mean, matching columns
                // 54 and 55. Average throws InvalidOperationException if the meshes contain no
                // vertices or quads.
                if( sd.VertexCalculation ) {
                    average[0] = meshes.SelectMany( m => m.Vertices ).Average( v => v.Results[0] );
                    average[1] = meshes.SelectMany( m => m.Vertices ).Average( v => v.Results[1] );
                } else {
                    average[0] = meshes.SelectMany( m => m.Quads ).Average( q => q.Results[0] );
                    average[1] = meshes.SelectMany( m => m.Quads ).Average( q => q.Results[1] );
                }
                // The value -1 stays when the facade has several meshes or its normals are not all
                // equal under ==, and the row then shows the "*Varies*" text.
                double inclination = -1;
                if( meshes.Count == 1 ) {
                    LightVector dir = new LightVector( 0, 0, 1 );
                    List<LightVector> normals = meshes[0].GetCalcNormals();
                    LightVector facadeNormal = normals.FirstOrDefault();
                    if( normals.All( n => facadeNormal == n ) ) {
                        // The inclination is the angle between the normal and straight up (0, 0,
                        // 1). For a unit normal, an upward-facing roof gives 0 degrees and a
                        // vertical wall gives 90 degrees.
                        inclination = (Math.Acos( dir.Dot( normals.FirstOrDefault() ) )).ToDegree();
                    }
                }
                StartCurrentDataRow();
                AddDataToColumn( 51, sd.ModelGroup );
                AddDataToColumn( 52, CreateString( totalArea, 0, "N/R", format ) );
                AddDataToColumn( 53, CreateString( inclination, 0, "*Varies*", "F0" ) );
                AddDataToColumn( 54, CreateString( average[0], 0, "N/R", format ) );
                AddDataToColumn( 55, CreateString( average[1], 0, "N/R", format ) );
                AddDataToColumn( 56, "" );
                // Resetting to 56 makes this row write to the same band keys the header
                // registered, in the same order.
                counterHeader = 56;
                if( NeighbourTest ) {
                    if( sd.VertexCalculation ) {
                        // The last argument selects result index 0, the existing scenario. The
                        // computed percentages are then read back from each legend entry's
                        // ResultPercent.
                        facadeBll.GetResultPercentNonGradientVertices( sd.Meshes, legend.Values, false, 0 );
                    } else {
                        facadeBll.GetResultPercentNonGradientQuads( sd.Meshes, legend.Values, false, 0, enumSync );
                    }
                    for( int i = 0; i < legend.Values.Count; i++ ) {
                        AddDataToColumn( ++counterHeader, CreateString( legend.Values[i].ResultPercent, 0, "N/R", pFormat ) );
                    }
                    // This empty cell fills the spacer key that separates the existing bands from
                    // the proposed bands.
                    AddDataToColumn( ++counterHeader, "" );
                    for( int i = 0; i < legend.Values.Count; i++ ) {
                        // SetResult returns an entry that is stored back into the list. This
                        // clears the existing percentages so the proposed pass starts from zero.
                        legend.Values[i] = legend.Values[i].SetResult( 0 );
                    }
                }
                if( sd.VertexCalculation ) {
                    // Result index 1 selects the proposed scenario, which is written whether or
                    // not NeighbourTest is set.
                    facadeBll.GetResultPercentNonGradientVertices( sd.Meshes, legend.Values, false, 1 );
                } else {
                    facadeBll.GetResultPercentNonGradientQuads( sd.Meshes, legend.Values, false, 1, enumSync );
                }
                for( int i = 0; i < legend.Values.Count; i++ ) {
                    AddDataToColumn( ++counterHeader, CreateString( legend.Values[i].ResultPercent, 0, "N/R", pFormat ) );
                }
                AppendCurrentDataRow();
                // The legend entries are shared by every facade, so they are cleared after each
                // row to keep one facade's percentages out of the next.
                for( int i = 0; i < legend.Values.Count; i++ ) {
                    legend.Values[i] = legend.Values[i].SetResult( 0 );
                }
            }
        }
    }
}
