/*
 * Collects one named building's result details by calculation type, storing each detail twice: in
 * a flat list and in a list under a floor or room-type key. The constructor must receive every
 * calculation type that will later be added, because both AddResults overloads index the
 * dictionaries directly. The two getters instead return new empty collections for a type they do
 * not hold.
 */
using BridaNex;
using static BridaNex.Helper;
using System.Collections.Generic;

namespace DrasaVan.BusinessLayer.Results
{
    public class BuildingResult
    {
        public string Name;
        public Dictionary<CalculationType, List<ResultDetails>> EntitiesResults; // per entity (rooms/storey/dwelling)
        public Dictionary<CalculationType, Dictionary<string, List<ResultDetails>>> FloorsResults; // per floorName
        public int FirstRowIndex;
        public int LastRowIndex;

        public BuildingResult(string name, List<CalculationType> calcTypes)
        {
            Name = name;

            EntitiesResults = new Dictionary<CalculationType, List<ResultDetails>>();
            FloorsResults = new Dictionary<CalculationType, Dictionary<string, List<ResultDetails>>>();
            // Every listed type gets an empty list and an empty floor map up front; calling
            // AddResults with a type not listed here throws KeyNotFoundException.
            foreach (var x in calcTypes)
            {
                EntitiesResults[x] = new List<ResultDetails>();
                FloorsResults[x] = new Dictionary<string, List<ResultDetails>>();
            }
        }

        /// <summary>
        /// The same ResultDetails object goes into the flat list and the floor list, so a change
        /// made through one view shows in the other.
        /// </summary>
        public void AddResults(string floorname, CalculationType calc, ResultDetails rd)
        {
            EntitiesResults[calc].Add(rd);

            if (!FloorsResults[calc].ContainsKey(floorname))
            {
                FloorsResults[calc][floorname] = new List<ResultDetails>();
            }

            FloorsResults[calc][floorname].Add(rd);
        }

        public void AddResults(CalculationType calc, ResultDetails rd, string floorname = "", string roomType = "")
        {
            EntitiesResults[calc].Add(rd);

            // A null, empty or whitespace floor name falls back to the room type as the grouping
            // key, so results without a floor are grouped by room type instead.
            var key = string.IsNullOrWhiteSpace(floorname) ? roomType : floorname;
            if (!FloorsResults[calc].ContainsKey(key))
            {
                FloorsResults[calc][key] = new List<ResultDetails>();
            }

            FloorsResults[calc][key].Add(rd);
        }

        public List<ResultDetails> GetAllResultDetails(CalculationType calcType)
        {
            if (EntitiesResults.ContainsKey(calcType))
            {
                // Returns the stored list itself, not a copy, so adding to it changes the
                // building's results; the empty list in the other branch is not stored.
                return EntitiesResults[calcType];
            }
            else
            {
                return new List<ResultDetails>();
            }
        }

        public Dictionary<string, List<ResultDetails>> GetResultDetailsByFloor(CalculationType calcType)
        {
            if (FloorsResults.ContainsKey(calcType))
            {
                return FloorsResults[calcType];
            }
            else
            {
                return new Dictionary<string, List<ResultDetails>>();
            }
        }
    }
}
