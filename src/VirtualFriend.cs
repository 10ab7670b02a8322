/*
 * Builds, on first use, three friends with localized display names, one per Character value, and
 * returns the friend for a given character.
 */
using System.Collections.Generic;
using SmartLocalization;

public static class VirtualFriend
{
    public enum Character
    {
        Man,
        Woman ,
        Boy 
    }
    
    public static List<Friend> VirtualFriends;
    
    static VirtualFriend()
    {
        // LanguageManager must be ready when this class is first touched, because the names are
        // fetched only here.
        VirtualFriends = new List <Friend> ();

        VirtualFriends.Add(new Friend(LanguageManager.Instance.GetTextValue("Common.Virtual1"),
                                      "virtual_man",
                                       true,
                                       Character.Man));
        VirtualFriends.Add(new Friend(LanguageManager.Instance.GetTextValue("Common.Virtual2"),
                                      "virtual_woman",
                                      true,
                                      Character.Woman));
        VirtualFriends.Add(new Friend(LanguageManager.Instance.GetTextValue("Common.Virtual3"),
                                      "virtual_boy",
                                      true,
                                      Character.Boy));
    }
    
    public static Friend GetVirtualFriend(Character ch)
    {
        // The indexes must match the Add order above. Any value other than Man or Woman, including
        // undefined casts, maps to index 2.
        if (ch == Character.Man)
            return VirtualFriends[0];
        else if (ch == Character.Woman)
            return VirtualFriends[1];
        else
            return VirtualFriends[2];
    }
}
