/*
 * Stores one remembered reply with the mail, action, parameters and time it is tied to, in
 * serializable form.
 */
using System;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime.DynamicDispatching;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable()]
public class CachedReply {
    public String logged_mail;
    public String action;
    public Dictionary<String, String> @params;
    public String reply;
    public float time;
    public object obj;
    /// <summary>
    /// Leaves time at zero and obj null.
    /// </summary>
    public CachedReply() {
        this.logged_mail = String.Empty;
        this.action = String.Empty;
        this.@params = new Dictionary<String, String>();
        this.reply = String.Empty;
    }
    public CachedReply(string mail, string _action, Dictionary<String, String> _params, string _reply, float _time) {
        this.logged_mail = String.Empty;
        this.action = String.Empty;
        this.@params = new Dictionary<String, String>();
        this.reply = String.Empty;
        // Overwrites the empty defaults, so null arguments end up stored as null.
        this.logged_mail = mail;
        this.action = _action;
        // Null leaves the dictionary empty; otherwise entries are copied into this object's own
        // dictionary, so later edits to the caller's dictionary do not reach it.
        if (_params != null) {
            foreach (KeyValuePair<string, string> item in _params) {
                this.@params[item.Key] = item.Value;
            }
        }
        this.reply = _reply;
        this.time = _time;
    }
}
