/*
 * Describes one chosen calculation: its name and type, an integer Entities value, the regulation
 * by both name and value, and a group name, with no logic of its own.
 */
namespace ZENVELOR.WPFControls.Model
{
    using static BridaNex.Helper;

    public class SelectedCalculation
    {
        public string CalculationName { get; set; }

        public CalculationType Calculation { get; set; }

        public int Entities { get; set; }

        public string RegulationName { get; set; }

        public Regulations Regulation { get; set; }

        public string Group { get; set; }
    }
}
