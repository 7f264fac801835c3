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
            int num = 0;
            bool flag = right.weapon != null || right.armor != null;
            num = flag.CompareTo(left.weapon != null || left.armor != null);
            if (num == 0)
            {
                num = right.Realm.CompareTo(left.Realm);
                if (num == 0)
                {
                    num = right.Score().CompareTo(left.Score());
                    if (num == 0)
                    {
                        num = right.level.CompareTo(left.level);
                    }
                }
            }
            return num;
        });
    }
}
