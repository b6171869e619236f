/*
 * Account fields from the server: auth token, email, account id and two settings flags.
 */
using System;

[Serializable]
public class UserConfigServerData
{
    public string auth_token;
    public string email;
    public int account_id;
    public bool fast_mode;
    public bool push_enabled;
}
