/*
 * Keeps a name row for each user in the current SmartFox room. Start adds the users already
 * present and then follows enter and exit events. Rows are keyed by user id, so an exit destroys
 * the matching row.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using UnityEngine;

public class UserList : MonoBehaviour
{
    [SerializeField] GameObject userListItemPrefab;
    [SerializeField] Transform parentTransform;
    Dictionary<int, UserListItem> list = new Dictionary<int, UserListItem>();
    // Start is called before the first frame update
    void Start()
    {
        foreach(User user in SmartfoxManager.instance.myRoom.UserList)
        {
            AddUser(user.Id, user.GetVariable("us"));
        }

        SmartfoxManager.OnUserEnter += OnUserEnter;
        SmartfoxManager.OnUserExit += OnUserExit;
    }

    private void OnDestroy()
    {
        SmartfoxManager.OnUserEnter -= OnUserEnter;
        SmartfoxManager.OnUserExit -= OnUserExit;
    }

    /// <summary>
    /// Users without the us variable get no row, so their exit is ignored. Dictionary.Add throws if
    /// the id is already present.
    /// </summary>
    void AddUser(int userId, UserVariable us)
    {
        if (us == null)
            return;

        string name = us.GetSFSObjectValue().GetUtfString("name");
        UserListItem item = Instantiate(userListItemPrefab, parentTransform).GetComponent<UserListItem>();
        item.userName.text = name;
        list.Add(userId, item);
    }

    void OnUserEnter(User user)
    {
        AddUser(user.Id, user.GetVariable("us"));
    }

    void OnUserExit(User user)
    {
        if (list.ContainsKey(user.Id))
        {
            Destroy(list[user.Id].gameObject);
            list.Remove(user.Id);
        }
    }
}
