/*
 * Creates a calculation-type specific result writer by reflection, choosing its namespace and
 * assembly from the running product and the calculation type. `CreateInstance` builds the writer
 * class name and resolves it. It then attaches a state object from `CreateStateInstance`, which
 * has its own product rule and falls back to a default state class. Both methods return null
 * rather than throwing when the type they need cannot be found.
 */
using static BridaNex.Helper;
using ZENVELOR.WriteResults;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
namespace ZENVELOR.WriteResults
{
    public class WriteResultsFactory
    {
        #region Constructor

        /// <summary>
        /// Each access builds a new list; these types share one "Climate" writer class.
        /// </summary>
        private static List<CalculationType> CalcTypesUsingClimate
        {
            get
            {
                return new List<CalculationType>()
                {
                    CalculationType.DF,
                    CalculationType.SDA,
                    CalculationType.ASE,
                    CalculationType.View,
                    CalculationType.UDI,
                    CalculationType.PointInTime,
                    CalculationType.DI,
                    CalculationType.ROLDF
                };
            }
        }

        /// <summary>
        /// Create the WriteResinstance based on the calculation.
        /// </summary>
        /// <param name="calcType">The calculation type that result is written.</param>
        public static WriteResultsBase CreateInstance(CalculationType calcType)
        {
            string assemblyName = "ZENVELOR",
                   nameSpace = "ZENVELOR.WriteResults",
                   calculationTypeName = calcType.ToString();

            // Only the writer name is shared; the state object below is still looked up by the
            // real calculation type, such as `WriteResultsStateDF`.
            if (CalcTypesUsingClimate.Contains(calcType))
                calculationTypeName = "Climate"; // calculation catype using the same one.

            string methodName = string.Format("{0}{1}", "WriteResults", calculationTypeName);
            var product = GetProductName();
            // GH and SketchUp always use their own assembly. AutoCAD and Revit switch to their own
            // only for the listed types, and otherwise fall back to the ZENVELOR writer.
            if (product == Product.GH)
            {
                assemblyName = "MBSGHUI";
                nameSpace = "MBSGHUI.WriteResults";
            }
            else if (product == Product.SU)
            {
                assemblyName = "SELLARIOSketchupUI";
                nameSpace = "SELLARIOSketchupUI.WriteResults";
            }
            else if(product == Product.Acad)
            {
                HashSet<CalculationType> acadCalcTypes = new HashSet<CalculationType>()
                {
                    CalculationType.ROL,
                    CalculationType.DD,
                    CalculationType.AMENITY,
                    CalculationType.SGA
                };
                // For example, `Product.Acad` with `DF` resolves to
                // "BraneNo.WriteResults.WriteResultsClimate, BraneNo", while `Product.Acad` with
                // `EU14351Whole` stays with "ZENVELOR.WriteResults.WriteResultsEU14351Whole,
                // ZENVELOR".
                if (CalcTypesUsingClimate.Contains(calcType) || acadCalcTypes.Contains(calcType))
                {
                    assemblyName = "BraneNo";
                    nameSpace = "BraneNo.WriteResults";
                }
            }
            else if (product == Product.Revit)
            {
                HashSet<CalculationType> revitCalcTypes = new HashSet<CalculationType>()
                {
                    CalculationType.ROL,
                    CalculationType.DD,
                    CalculationType.AMENITY,
                    CalculationType.EU14351Whole
                };
                if (CalcTypesUsingClimate.Contains(calcType) || revitCalcTypes.Contains(calcType))
                {
                    assemblyName = "SelreVel";
                    nameSpace = "SelreVel.WriteResults";
                }
            }

            // `Type.GetType` loads the assembly named in the qualified string and returns null
            // when the type cannot be found, which is passed on to the caller.
            Type instanceType = Type.GetType(string.Format("{0}.{1}, {2}", nameSpace, methodName, assemblyName));
            if (instanceType == null)
                return null;

            // Needs a public parameterless constructor; a type that is not a `WriteResultsBase`
            // becomes null and gets no state.
            WriteResultsBase wr = Activator.CreateInstance(instanceType) as WriteResultsBase;
            if (wr != null)
            {
                wr.ResultsState = CreateStateInstance(calcType, product);
            }
            return wr;
        }

        /// <summary>
        /// Acad and Revit use ZENVELOR state classes here even when their writer comes from their
        /// own assembly.
        /// </summary>
        public static IWriteResultsState CreateStateInstance(CalculationType calcType, Product productName)
        {
            string assemblyName = "ZENVELOR",
                   nameSpace = "ZENVELOR.WriteResults",
                   refClassName = string.Empty;

            // Only GH and SketchUp have product-specific state classes; every other product looks
            // in ZENVELOR.
            if (productName == Product.GH)
            {
                assemblyName = "MBSGHUI";
                nameSpace = "MBSGHUI.WriteResults";
            }
            else if (productName == Product.SU)
            {
                assemblyName = "SELLARIOSketchupUI";
                nameSpace = "SELLARIOSketchupUI.WriteResults";
            }

            // The enum name is appended directly, for example `SDA` gives `WriteResultsStateSDA`.
            refClassName = string.Format("WriteResultsState{0}", calcType);
            Type writeResultState = Type.GetType(string.Format("{0}.{1}, {2}", nameSpace, refClassName, assemblyName));
            if (writeResultState == null)
            {
                // If there is no state class for this type, WriteResultsStateDefault from ZENVELOR
                // is used. Null is returned only if that class cannot be loaded either.
                writeResultState = Type.GetType(string.Format("{0}.{1}, {2}", "ZENVELOR.WriteResults", "WriteResultsStateDefault", "ZENVELOR"));
                if (writeResultState == null)
                    return null;
            }     

            // A found type that does not implement `IWriteResultsState` yields null through `as`.
            return Activator.CreateInstance(writeResultState) as IWriteResultsState;
        }

        #endregion

  
    }
}
