using System.Collections;
using System.Collections.Generic;
using util;

namespace data
{
    /// <summary>
    /// A neighbour (user_id, name). Their tanks are known only after a visit: SetCages takes the
    /// get_cage_info reply for another player, whose "cages" list holds the tanks in CageData keys.
    /// </summary>
    public class FriendData
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public IList<CageData> Cages { get; set; }

        public FriendData()
        {
        }

        public FriendData(IDictionary json)
        {
            Id = Util.OptString(json, "user_id", string.Empty);
            FirstName = Util.OptString(json, "name", string.Empty);
        }

        public void SetCages(IDictionary json)
        {
            var cagesJson = (IList)json["cages"];
            Cages = new List<CageData>();
            for (var i = 0; i < cagesJson.Count; i++)
                Cages.Add(new CageData((IDictionary)cagesJson[i], i));
        }

        public CageData GetCageDataByUserCageId(string userCageId)
        {
            for (var i = 0; i < Cages.Count; i++)
            {
                if (Cages[i].userCageId.Equals(userCageId))
                    return Cages[i];
            }
            return null;
        }
    }
}
