/*
 * Base for named room variables: the name is the lookup key, and Send and Receive take no
 * arguments, so implementations fetch their own data.
 */
using SimpleJSON;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Logging;
using UnityEngine;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Network
{
    public abstract class NetworkVar
    {
        public string name;
        public abstract void Send();
        public abstract void Receive();

        public NetworkVar(string name)
        {
            this.name = name;
        }
    }
}
