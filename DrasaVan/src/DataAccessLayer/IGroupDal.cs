/*
 * Declares named-group storage: groups are looked up, created, updated, renamed and deleted by a
 * name string, and each holds a list of entity IDs with a selectable flag. No member here takes a
 * connection.
 */
using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.DataAccessLayer
{
    public interface IGroupDal : IDALBase
    {
        List<Group> SelectAll();

        Group SelectByName(string name);

        ID[] SelectEntityIds(string name);

        int SelectEntitiesCount(string name);

        void MakeSelectable(string name, bool selectable);

        void Visible(string name, bool visible);

        bool Exist(string name);

        List<string> GetNamesContain(string str); // to get like: Floor1### Floor1### Floor1###

        void Insert(string name, List<ID> objsid, bool selectable);

        void Update(string name, List<ID> objsid, bool selectable);

        void Delete(string name);

        void Rename(string oldName, string newName);

        List<ID> GetSerializableIds(List<string> groupNames);

        List<ID> GetMissingIds(List<ID> set1, List<ID> set2);
    }
}
