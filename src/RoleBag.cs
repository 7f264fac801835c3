using System.Collections.Generic;

public class RoleBag
{
    public List<Role> roles = new List<Role>();

    public void Add(Role role, int index = 0)
    {
        roles.Insert(index, role);
    }

    public int FriendsCount()
    {
        return GameData.Shared.GetTeamateNum() - 1 + roles.Count;
    }

    public bool CheckSize()
    {
        return FriendsCount() < GameData.Shared.vip.cur.roleMax;
    }

    public void Sort()
    {
        roles.Sort(delegate (Role left, Role right) {
            int result = 0;
            bool rightHasGear = right.weapon != null || right.armor != null;
            result = rightHasGear.CompareTo(left.weapon != null || left.armor != null);
            if (result == 0)
            {
                result = right.Realm.CompareTo(left.Realm);
                if (result == 0)
                {
                    result = right.Score().CompareTo(left.Score());
                    if (result == 0)
                    {
                        result = right.level.CompareTo(left.level);
                    }
                }
            }
            return result;
        });
    }
}
