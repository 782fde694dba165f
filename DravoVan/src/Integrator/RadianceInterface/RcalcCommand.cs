/*
 * Holds the arguments of one rcalc run: the input and output formats, an expression, and the input
 * and output files. Each is kept as a property and, when not blank, also as an entry in the
 * inherited Parameters map under its option key.
 */
using BridaNex;

namespace DravoVan.Integrator.RadianceInterface
{
    public class RcalcCommand : RadianceCommand
    {
        #region fields

        public static string Name = "rcalc";

        public override string CommandName { get { return Name; } }

        

        #endregion


        public override string Input { get; protected set; }

        public override string Output { get; protected set; }

        public string NumericExpression { get; private set; }

        public string InputFormat { get; private set; }

        public string OutputFormat { get; private set; }

        #region constructor
        /// <summary>
        /// Blank arguments add no entry. The formats go under "nospace#" keys, e.g. "d6" for six
        /// doubles in and "d" for doubles out, as StencilImage passes them. The file paths are
        /// quoted with Helper.WrapPathInQuotation and stored under "&lt;" and "&gt;".
        /// </summary>
        public RcalcCommand(string input, string output, string inputFormat, string outputFormat, string numericExpression)
        {
            InputFormat = inputFormat;
            if (!string.IsNullOrWhiteSpace(inputFormat))
                Parameters["nospace#-i"] = inputFormat;

            OutputFormat = outputFormat;
            if (!string.IsNullOrWhiteSpace(outputFormat))
                Parameters["nospace#-o"] = outputFormat;

            NumericExpression = numericExpression;
            if (!string.IsNullOrWhiteSpace(numericExpression))
                Parameters["-e"] = numericExpression;

            Input = input;
            if (!string.IsNullOrWhiteSpace(input))
                Parameters["<"] = Helper.WrapPathInQuotation(input);

            Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                Parameters[">"] = Helper.WrapPathInQuotation(output);
        }
        #endregion
    }
}
