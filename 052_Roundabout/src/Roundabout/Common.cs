/*
 * Shared constants and conversions between client lists, id lists and '|'-separated id strings. In
 * id lists, 0 addresses the server and a lone -1 addresses every online client.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Roundabout
{
    public static class Common
    {
        public const int SENDDATA_SERVER = 0;
        public const int SENDDATA_ALL = -1;
        public const int UndefinedId = -1;
        public const char Separator = '|';

        #region Some registry object and its default values
        public const string DefaultServerName = "Pridelio Study server";
        public const string REG_Path = @"Software\Pridelio\Shared components\Study Server";
        public const string REG_UniqueId = "UniqueId";
        public const string REG_Port = "Port";
        public const string REG_BroadcastPort = "BroadcastPort";
        public const string REG_BroadcastReplyPort = "BroadcastReplyPort";
        public const string REG_ServerName = "ServerName";
        #endregion

        /// <summary>
        /// Joins UniqueIds with '|'; for example, UniqueIds 3, 5 and 9 give "3|5|9". Null or empty
        /// input gives "", and the list is locked while it is read.
        /// </summary>
        public static string ClientListToString(List<Client> aList)
        {
            if (aList == null || aList.Count == 0)
            {
                return "";
            }
            string s;
            lock (aList)
            {
                s = aList[0].UniqueId.ToString();
                for (int i = 1; i < aList.Count; i++)
                {
                    s += Separator + aList[i].UniqueId.ToString();
                }
            }
            return s;
        }

        /// <summary>
        /// Inverse of the joins: "3|5" gives [3, 5], and null or "" gives an empty list. Any token
        /// that is not an integer, including the empty token in "3||5", makes Convert.ToInt32
        /// throw.
        /// </summary>
        public static List<int> StringToIdList(string aList)
        {
            List<int> l = new List<int>();
            if (aList == null || aList.Length == 0)
            {
                return l;
            }
            string[] tokens = aList.Split(Separator);
            foreach (string tok in tokens)
            {
                l.Add(Convert.ToInt32(tok));
            }
            return l;
        }

        /// <summary>
        /// From array of ints to string
        /// </summary>
        public static string IdListToString(List<int> aIdList)
        {
            if (aIdList == null || aIdList.Count == 0)
            {
                return "";
            }
            string s;
            s = aIdList[0].ToString();
            for (int i = 1; i < aIdList.Count; i++)
            {
                s += Separator + aIdList[i].ToString();
            }
            return s;
        }


        /// <summary>
        /// Retrieve a list of clients with id's in id-list.
        /// If id-list contains just one element with the value -1, all the clients are returned
        /// </summary>
        public static List<Client> IdListToClientList(List<Client> aClientList, List<int> aIdList)
        {
            // The client list is locked for the whole lookup, so this takes the same lock that
            // callers in the hub may already hold.
            List<Client> temp = new List<Client>();
            // If only one element with the value -1, return all clients
            lock (aClientList)
            {
                // -1 counts only when it is the sole element. In [-1, 3] each id is matched on its
                // own, and -1 finds no client unless one has that UniqueId.
                if (aIdList.Count == 1 && aIdList[0] == SENDDATA_ALL)
                {
                    foreach (Client c in aClientList)
                    {
                        temp.Add(c);
                    }
                    return temp;
                }

                // Results follow id order. Duplicate ids give duplicate entries and ids with no
                // client are skipped; for example, [5, 3, 5] gives client 5, client 3, client 5.
                for(int i=0; i<aIdList.Count; i++)
                {
                    foreach (Client c in aClientList)
                    {
                        if (c.UniqueId == aIdList[i])
                        {
                            temp.Add(c);
                        }
                    }
                }
            }
            return temp;
        }
    }
}
