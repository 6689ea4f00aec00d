/*
 * Runs a seat-based license server inside a host extension: clients send packets naming a command
 * and a product id, and the server answers by reserving, releasing or reporting license seats.
 * Before it handles each command it asks LicenseHelper to revalidate and blocks briefly for the
 * eOnLicensesAvailable handler. That handler rebuilds the free-seat table, falls back to trial
 * licenses when no held license is usable, and takes seats back from clients that hold more than
 * the new totals allow. The shared state is mLicenseCounts (free seats per product, -1 for
 * unlimited), mLicenses (one License per product) and mClients (seats each client holds). Replies
 * go out through mExtIface.SendData as RawPacket messages, echoing the caller's tag when one was
 * sent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Roundabout;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using Logger;
using Pridelio.Shared;
using Pridelio.Licensing.ServerClientCommon;
using System.Threading;
using CryptoTools;

namespace Pridelio.Licensing
{
    /// <summary>
    /// Owns the extension interface and the LicenseHelper, so Dispose must be called to release
    /// both.
    /// </summary>
    public class ServerExtension : IDisposable
    {
        /// <summary>
        /// Length of a trial in days. getTrialLicenseDetails uses it to compute the expiration, and
        /// getTrialLicense uses it plus one day as the furthest future expiration it accepts.
        /// </summary>
        const Int32 ACTIVATION_WINDOW_DAYS = 15;
        /// <summary>
        /// Number of seats each generated trial license allows.
        /// </summary>
        const Int32 LICENSE_COUNT = 30;

        LicenseHelper mLicenseHelper;
        ExtensionInterface mExtIface;

        /// <summary>
        /// Product ids this server accepts. validateProductId checks against this array when
        /// licenses are loaded, acquired and listed.
        /// </summary>
        string[] SWIDs = {
                             EvbeVel.ProductCodes.STUDY_1200,
                             EvbeVel.ProductCodes.STUDY_700,
                             EvbeVel.ProductCodes.STUDY_500,
                             EvbeVel.ProductCodes.STUDY_PRIMARY
                         };



        /// <summary>
        /// Free (not yet reserved) seats per product id, with -1 meaning unlimited. The license
        /// handler replaces the whole dictionary each time licenses are updated.
        /// </summary>
        Dictionary<string, int> mLicenseCounts;
        /// <summary>
        /// One License per product id. When several licenses share an id, the first one's
        /// AllowedUsers and IsUserLimited are overwritten with the combined values.
        /// </summary>
        Dictionary<string, License> mLicenses;

        /// <summary>
        /// Set by the license handler when an update finishes. waitLicenseUpdate polls it and then
        /// clears it.
        /// </summary>
        bool mRecievedLicenses = false;

        /// <summary>
        /// Seats reserved by each connected client, keyed by product id. Entries exist only for
        /// clients that have acquired at least once.
        /// </summary>
        Dictionary<IClient, Dictionary<string, int>> mClients;

        /// <summary>
        /// Subscribes to client data and disconnect events first, then creates the state and the
        /// helper, and wires the handler that rebuilds counts whenever validation reports licenses.
        /// </summary>
        public ServerExtension(ExtensionInterface aExtIface)
        {
            mExtIface = aExtIface;
            mExtIface.DataReceived += HandleDataReceived;
            mExtIface.ClientLeft += HandleClientLeft;


            mLicenses = new Dictionary<string, License>();
            mLicenseCounts = new Dictionary<string, int>();
            mClients = new Dictionary<IClient, Dictionary<string, int>>();
            mLicenseHelper = new LicenseHelper(SWIDs);

            // Runs under a lock on mLicenseHelper, the same lock updateLicenses holds while it
            // waits. It builds a fresh product-to-seat table from the reported licenses, adds
            // trial licenses if nothing usable remains, and subtracts every client's current
            // reservations. It then publishes the result as mLicenseCounts and sets
            // mRecievedLicenses.
            mLicenseHelper.eOnLicensesAvailable += delegate(ValidationResult result, List<License> availableLicenses)
            {
                lock (mLicenseHelper)
                {
                    Dictionary<String, int> updatedLicenseCounts = new Dictionary<string, int>();

                    LoggerClient.Log.LogInformation(GetType(), "Licenses updated!");

                    //save latest licenses (mastered, netlic, trial)
                    mLicenses.Clear();

                    LoggerClient.Log.LogInformation(GetType(), "  Update: Enumerating all licenses...");

                    foreach (License license in availableLicenses ?? new List<License>()) // a failed validation hands on no list
                    {
                        // Licenses for product ids outside SWIDs are ignored entirely.
                        if (validateProductId(license.ProductId))
                        {
                            LoggerClient.Log.LogInformation(GetType(), "  Update: Current: " + license.ToString());

                                // The first license seen for a product sets its seat count, either
                                // AllowedUsers or -1 when it is not user-limited, and becomes that
                                // product's stored License.
                                if (!updatedLicenseCounts.ContainsKey(license.ProductId))
                                {
                                    if (license.IsUserLimited)
                                    {
                                        updatedLicenseCounts.Add(license.ProductId, license.AllowedUsers);
                                    }
                                    else
                                    {
                                        updatedLicenseCounts.Add(license.ProductId, -1); // -1 means unlimited
                                    }
                                    mLicenses.Add(license.ProductId, license);
                                }

                                else if (license.IsUserLimited && updatedLicenseCounts[license.ProductId] != -1)
                                {
                                    Int32 licCount = 0;

                                    licCount += license.AllowedUsers;

                                    // Only one entry can match the product id, so this loop adds
                                    // the current total for the product to the new license's
                                    // seats.
                                    foreach (KeyValuePair<string, int> entry in updatedLicenseCounts)
                                    {
                                        if (entry.Key.Equals(license.ProductId))
                                        {
                                            licCount += entry.Value;
                                        }
                                    }

                                    updatedLicenseCounts[license.ProductId] = licCount;
                                    // This changes the first License object stored for the
                                    // product, so later replies carry the combined seat count.
                                    mLicenses[license.ProductId].AllowedUsers = licCount;
                                    mLicenses[license.ProductId].IsUserLimited = true; ;
                                }
                                else
                                {
                                    // -1 means unlimited
                                    updatedLicenseCounts[license.ProductId] = -1;
                                    mLicenses[license.ProductId].AllowedUsers = -1;
                                    mLicenses[license.ProductId].IsUserLimited = false;
                                }
                            
                        }
                    }
                    // Trial licenses are added only when no stored license is both unexpired (or
                    // not time-limited) and has at least one user (or is unlimited).
                    if (!isAnyLicenseValid())
                    {
                        // no valid (mastered, netlic) licenses!
                        updateTrialLicenses(updatedLicenseCounts);
                    }

                    LoggerClient.Log.LogInformation(GetType(), "Updated licenses:");
                    foreach (KeyValuePair<string, int> licCount in updatedLicenseCounts)
                    {
                        LoggerClient.Log.LogInformation(GetType(), "  SWID:" + licCount.Key + " count:" + licCount.Value);
                    }

                    
                    lock (mLicenseCounts)
                    {
                        lock (mClients) // Asynchronously this is may be a dead lock risk! Check from time to time
                        {
                            // From here on, updatedLicenseCounts stops holding totals and turns
                            // into free seats: each client's reservations are taken off in turn.
                            Dictionary<IClient, Dictionary<string, int>>.Enumerator clientsEnum = mClients.GetEnumerator();


                            LoggerClient.Log.LogInformation(GetType(), "  Update user counts and notify about license removals:");

                            while (clientsEnum.MoveNext())
                            {
                                KeyValuePair<IClient, Dictionary<string, int>> client = clientsEnum.Current;

                                // Iterates over a copy of the client's reservations because
                                // setClientUse writes to the original dictionary inside this loop.
                                Dictionary<string, int>.Enumerator useEnum = new Dictionary<string, int>(client.Value).GetEnumerator();

                                while (useEnum.MoveNext())
                                {

                                    LoggerClient.Log.LogInformation(GetType(), "  Update: " + clientsEnum.Current.Key.ToString() + 
                                        " - SWID:" + useEnum.Current.Key + " count:" + useEnum.Current.Value);

                                    // Products that are still licensed keep the client's
                                    // reservations up to the seats left. Anything beyond that is
                                    // released.
                                    if (updatedLicenseCounts.ContainsKey(useEnum.Current.Key))
                                    {
                                        LoggerClient.Log.LogInformation(GetType(), "  Update: SWID " + useEnum.Current.Key 
                                            + " exists in updated licenses");

                                        int free = updatedLicenseCounts[useEnum.Current.Key];

                                        KeyValuePair<string, int> useresEnumCurrent = useEnum.Current;
                                        int requested = useresEnumCurrent.Value;
                                        int excessUsed = 0;


                                        // Unlimited (-1) products keep every reservation and leave
                                        // the count at -1.
                                        if (free != -1)
                                        {
                                            // Example: 10 total, client A holds 4, so 6 are left.
                                            // Client B then holds 8, so excessUsed is 2 and free
                                            // becomes 0. B gets two Release messages and keeps 6
                                            // seats.
                                            if (requested > free)
                                            {
                                                excessUsed = requested - free;
                                                free = 0;
                                            }
                                            else
                                            {
                                                free -= requested;
                                            }

                                            LoggerClient.Log.LogInformation(GetType(), "  Update: SWID " 
                                                + useEnum.Current.Key + " free: " + free + " used: " + requested + " excess used: " + excessUsed);

                                            updatedLicenseCounts[useEnum.Current.Key] = free;

                                            if (excessUsed > 0)
                                            {
                                                LoggerClient.Log.LogInformation(GetType(), "  Update: Free " + excessUsed 
                                                    + " licenses from user " + clientsEnum.Current.Key);

                                                for (int i = 0; i < excessUsed; i++)
                                                {
                                                    // One Release/Success message is sent per seat taken
                                                    // back, with no license and no tag attached.
                                                    sendResult(clientsEnum.Current.Key, useEnum.Current.Key, 
                                                        null, Command.Release, Result.Success, null);
                                                }
                                                // With allowedToModify false the client's entry is
                                                // only lowered, never removed, and it stops at 0.
                                                setClientUse(clientsEnum.Current.Key, useEnum.Current.Key, -excessUsed, false);
                                            }
                                        }
                                    }
                                    else
                                    {

                                        LoggerClient.Log.LogInformation(GetType(), " Update: SWID " + useEnum.Current.Key + 
                                           " does NOT exist in updated licenses. Release for all for user " + clientsEnum.Current.Key);

                                        // The product is no longer licensed, so the client's whole
                                        // reservation is cleared. The loop below still sends one
                                        // Release per seat, because it reads the count from the
                                        // copied dictionary.
                                        setClientUse(clientsEnum.Current.Key, useEnum.Current.Key, -useEnum.Current.Value, false);

                                        for (int i = 0; i < useEnum.Current.Value; i++)
                                        {
                                            sendResult(clientsEnum.Current.Key, useEnum.Current.Key,
                                                null, Command.Release, Result.Success, null);
                                        }

                                    }
                                }

                            }
                        }//lock mClients
                    }//lock mLicenseCounts

                    LoggerClient.Log.LogInformation(GetType(), "Updated licenses after reservations:");
                    foreach (KeyValuePair<string, int> upd in updatedLicenseCounts)
                    {
                        LoggerClient.Log.LogInformation(GetType(), "  SWID:" + upd.Key + " count:" + upd.Value);
                    }
                    {
                        // Only logs each client's reservations as "SWID=count" pairs. It changes
                        // no state.
                        Dictionary<IClient, Dictionary<string, int>>.Enumerator useEnum = mClients.GetEnumerator();

                        LoggerClient.Log.LogInformation(GetType(), "Users and licenses reserved");

                        while (useEnum.MoveNext())
                        {
                            String counts = "";
                            KeyValuePair<IClient, Dictionary<string, int>> useEnumCurrent = useEnum.Current;

                            Dictionary<string, int>.Enumerator swidEnum = useEnumCurrent.Value.GetEnumerator();

                            while (swidEnum.MoveNext())
                            {
                                KeyValuePair<string, int> swidEnumCurrent = swidEnum.Current;
                                counts += swidEnumCurrent.Key + "=" + swidEnumCurrent.Value + " ";
                            }
                            LoggerClient.Log.LogInformation(GetType(), "  Licenses for client " + useEnum.Current.Key + ": " + counts);

                        }
                    }

                    // Publishes the free-seat table that was just computed. Later acquire, release
                    // and query calls work against this dictionary.
                    mLicenseCounts = updatedLicenseCounts;
                    // Lets waitLicenseUpdate return before its timeout.
                    mRecievedLicenses = true;

                } // end lock mLicenseHelper


            };

        }


        /// <summary>
        /// Releases the extension interface once and clears the reference, so a second call skips
        /// it. The helper is disposed on every call.
        /// </summary>
        public void Dispose()
        {
            if (mExtIface != null)
            {
                mExtIface.Release();
                mExtIface = null;
            }

            if (mLicenseHelper != null)
            {
                mLicenseHelper.Dispose();
            }
        }

        /// <summary>
        /// Starts a validation and waits up to 5000 ms for the handler's flag while holding the
        /// helper lock. Any exception is discarded, so the caller carries on with whatever counts
        /// are already held.
        /// </summary>
        void updateLicenses()
        {
            try
            {

                lock (mLicenseHelper)
                {
                    LoggerClient.Log.LogInformation(GetType(), "Starting UpdateLicenses sequence...");

                    mLicenseHelper.StartGenericValidationProcess();

                    waitLicenseUpdate(5000);

                    LoggerClient.Log.LogInformation(GetType(), "UpdateLicenses sequence passed.");
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Polls every 100 ms, so a 5000 ms timeout means at most 50 sleeps. It clears the flag on
        /// exit so the next wait needs a new update. A flag left set from an earlier update makes
        /// it return at once.
        /// </summary>
        private void waitLicenseUpdate(int timeOutMs) //blocking wait
        {
            while (!mRecievedLicenses && timeOutMs > 0)
            {
                timeOutMs -= 100;
                Thread.Sleep(100);
            }
            mRecievedLicenses = false;
        }

        /// <summary>
        /// When a client disconnects, returns its reserved seats for limited products to the free
        /// pool and forgets the client. Unlimited products (-1) and products no longer in
        /// mLicenseCounts get nothing back.
        /// </summary>
        private void HandleClientLeft(IClient aClient)
        {
            lock (mLicenseCounts)
            {
                lock (mClients)
                {
                    if (mClients.ContainsKey(aClient))
                    {
                        LoggerClient.Log.LogInformation(GetType(), "Removing licenses of user " + aClient.ToString());

                        Dictionary<string, int>.Enumerator enumerator = mClients[aClient].GetEnumerator();

                        while (enumerator.MoveNext())
                        {
                            string SWID = enumerator.Current.Key;

                            if (mLicenseCounts.ContainsKey(SWID))
                            {
                                if (mLicenseCounts[SWID] != -1) // if not unlimited
                                {
                                    int used = mClients[aClient][SWID];
                                    // Zero entries are skipped. Entries only reach zero through
                                    // setClientUse calls with allowedToModify false.
                                    if (used > 0)
                                    {
                                        mLicenseCounts[SWID] += used;

                                        LoggerClient.Log.LogInformation(GetType(), "Removing licenses of user " +
                                        aClient.ToString() + " SWID:" + SWID + " used:" + used);
                                    }
                                }
                            }

                        }

                        mClients.Remove(aClient);
                    }
                }
            }

        }

        /// <summary>
        /// Decodes one client packet. Property 0 is read as the command and property 5 as an
        /// optional tag. Every known command first refreshes licenses through updateLicenses, which
        /// can block for up to five seconds.
        /// </summary>
        private void HandleDataReceived(IClient aFrom, byte[] aData)
        {

            RawPacket packet = new RawPacket(aData);


            RawPacket.Property prop;

            Pridelio.Licensing.ServerClientCommon.Command command;
            String SWID;
            object tag = null;

            prop = packet.GetType(0);
            // A packet without a command is dropped with no reply.
            if (prop == null)
            {
                return;
            }

            command = (Pridelio.Licensing.ServerClientCommon.Command)prop.ValueInt;

            prop = packet.GetType(5);
            if (prop != null)
            {
                tag = prop.Data;
            }

            switch (command)
            {
                case Command.ListSWIDs:
                    updateLicenses();
                    sendLicenses(aFrom, tag);
                    break;

                case Command.QueryLicenseCount:
                    updateLicenses();
                    // Commands that need a product id read it from property 1. If it is missing,
                    // the packet is dropped after the license refresh, with no reply.
                    prop = packet.GetType(1);
                    if (prop == null)
                    {
                        return;
                    }
                    SWID = prop.ValueString;

                    sendLicenseCountData(aFrom, SWID, tag);
                    break;

                case Command.Aquire:
                    updateLicenses();
                    prop = packet.GetType(1);
                    if (prop == null)
                    {
                        return;
                    }
                    SWID = prop.ValueString;

                    aquireLicenseToClient(aFrom, SWID, tag);
                    break;

                case Command.Release:
                    updateLicenses();
                    prop = packet.GetType(1);
                    if (prop == null)
                    {
                        return;
                    }
                    SWID = prop.ValueString;

                    // A single Release command returns at most one seat.
                    releaseLicense(aFrom, SWID, 1, tag);
                    break;

                // ReleaseAll reads no product id and sends no tag with its replies.
                case Command.ReleaseAll:
                    updateLicenses();
                    releaseAll(aFrom);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Adds count (negative to release) to the client's reservation for a product. With
        /// allowedToModify true it creates missing entries and removes any that fall to zero or
        /// below. With false it changes only existing entries and clamps them at 0. Example: a
        /// reservation of 2 with count -3 is removed when true and set to 0 when false.
        /// </summary>
        private void setClientUse(IClient client, string SWID, int count, bool allowedToModify)
        {
            lock (mClients)
            {
                if (!mClients.ContainsKey(client))
                {
                    if (allowedToModify)
                    {
                        mClients.Add(client, new Dictionary<string, int>());
                    }
                    else
                    {
                        return;
                    }
                }


                if (!mClients[client].ContainsKey(SWID))
                {
                    if (allowedToModify)
                    {
                        mClients[client].Add(SWID, 0);
                    }
                    else
                    {
                        return;
                    }
                }

                mClients[client][SWID] = mClients[client][SWID] + count;

                LoggerClient.Log.LogInformation(GetType(), "Change use count of user " + client + " SWID:" + SWID + " count:" + count + " reserved total to this client:" + mClients[client][SWID]);

                if (mClients[client][SWID] <= 0)
                {
                    if (allowedToModify)
                    {
                        mClients[client].Remove(SWID);
                    }
                    else
                    {
                        mClients[client][SWID] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Shortcut used by acquire and release, which may create and delete entries.
        /// </summary>
        private void setClientUse(IClient client, string SWID, int count)
        {
            setClientUse(client, SWID, count, true);
        }

        /// <summary>
        /// Replies to QueryLicenseCount with "SWID=free/total", where both are -1 for an unlimited
        /// product. A product that is not in mLicenseCounts gives 0/0. Example: 10 allowed with 3
        /// free gives "X=3/10".
        /// </summary>
        private void sendLicenseCountData(IClient client, string SWID, object tag)
        {
            string countInfo = "";

            lock (mLicenseCounts)
            {
                int total = 0;
                int count = 0;

                Dictionary<string, int>.KeyCollection.Enumerator enumerator = mLicenseCounts.Keys.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    // The keys of a dictionary are unique, so at most one key matches. The sums
                    // therefore equal that single product's values.
                    if (enumerator.Current.Equals(SWID))
                    {
                        if (!mLicenses[enumerator.Current].IsUserLimited)
                        {
                            total = -1;
                            count = -1;
                            break;
                        }
                        else
                        {
                            total += mLicenses[enumerator.Current].AllowedUsers;
                            count += mLicenseCounts[enumerator.Current];
                        }
                    }
                }

                countInfo = SWID + '=' + count + '/' + total;
            }

            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property((int)RawPacket.TYPE.COMMAND, (int)Command.QueryLicenseCount));
            packet.Add(new RawPacket.Property((int)RawPacket.TYPE.SWID_LIST, countInfo));

            // A byte[] tag is sent back as is. Any other tag is serialized with BinarySerializer
            // first.
            if (tag != null)
            {
                byte[] data = (tag as byte[]) ?? BinarySerializer.Serialize(tag);
                packet.Add(new RawPacket.Property((int)RawPacket.TYPE.TAG, data, 0, data.Length));
            }


            // The reply goes to the requesting client, identified by its UniqueId.
            mExtIface.SendData(client.UniqueId, packet.Data, (int)packet.DataLen);
        }

        /// <summary>
        /// Reserves one seat for the client and replies with the result. Product ids outside SWIDs
        /// and products without a loaded license get NoSuchLicense. Limited products with free
        /// seats are decremented, unlimited ones are granted without counting, and a product with 0
        /// free gets OutOfLicenses.
        /// </summary>
        private void aquireLicenseToClient(IClient client, string SWID, object tag)
        {
            lock (mLicenseCounts)
            {
                if (!validateProductId(SWID))
                {
                    LoggerClient.Log.LogInformation(GetType(), "Aquire license for user " + client + " SWID:" + SWID + ". Shared license.");
                    sendResult(client, SWID, null, Command.Aquire, Result.NoSuchLicense, tag);

                    return;
                }

                if (mLicenseCounts.ContainsKey(SWID))
                {
                    if (mLicenseCounts[SWID] > 0)
                    {
                        mLicenseCounts[SWID]--;
                        setClientUse(client, SWID, 1);

                        LoggerClient.Log.LogInformation(GetType(), "Aquire license for user " + client + " SWID:" + SWID + ". Total free: " + mLicenseCounts[SWID]);

                        // A successful acquire sends the serialized License for the product along
                        // with the result.
                        sendResult(client, SWID, mLicenses[SWID], Command.Aquire, Result.Success, tag);
                    }
                    else if (mLicenseCounts[SWID] == -1)
                    {

                        // Unlimited grants are still recorded for the client, so release and
                        // disconnect can match them later. The free count stays at -1.
                        setClientUse(client, SWID, 1);

                        LoggerClient.Log.LogInformation(GetType(), "Aquire license for user " + client + " SWID:" + SWID + ". Unlimited license.");

                        sendResult(client, SWID, mLicenses[SWID], Command.Aquire, Result.Success, tag);
                    }
                    else
                    {
                        LoggerClient.Log.LogInformation(GetType(), "Aquire license for user " + client + " SWID:" + SWID + ". Out of licenses!");

                        sendResult(client, SWID, null, Command.Aquire, Result.OutOfLicenses, tag);
                    }
                }
                else
                {
                    LoggerClient.Log.LogInformation(GetType(), "Aquire license for user " + client + " SWID:" + SWID + ". License not found!");

                    sendResult(client, SWID, null, Command.Aquire, Result.NoSuchLicense, tag);
                }
            }

        }

        /// <summary>
        /// Copies the client's reservations into a list first, because releaseLicense removes
        /// entries from the dictionary it would otherwise be iterating. Each product is then
        /// released in full with no tag. A client with no reservations gets no reply at all.
        /// </summary>
        private void releaseAll(IClient client)
        {
            lock (mLicenseCounts)
            {
                List<KeyValuePair<string, int>> removeList = new List<KeyValuePair<string, int>>();

                if (mClients.ContainsKey(client))
                {
                    foreach (KeyValuePair<string, int> item in mClients[client])
                    {
                        removeList.Add(item);
                    }
                }



                foreach (KeyValuePair<string, int> item in removeList)
                {
                    releaseLicense(client, item.Key, item.Value, null);
                }
            }
        }
        
        /// <summary>
        /// Returns up to count seats the client holds for a product and sends one Release/Success
        /// per seat freed. Example: holding 3 with count 5 frees 3 seats and sends 3 messages. An
        /// unknown product gives NoSuchLicense. A client that holds nothing gives a single Fail
        /// reply.
        /// </summary>
        private void releaseLicense(IClient client, string SWID, int count, object tag)
        {
            int used;

            lock (mLicenseCounts)
            {
                if (mLicenseCounts.ContainsKey(SWID))
                {
                    if (mClients.ContainsKey(client) && mClients[client].ContainsKey(SWID))
                    {
                        used = mClients[client][SWID];

                        if (used > 0)
                        {
                            int release = Math.Min(used, count);

                            // Unlimited products keep their -1 marker instead of being
                            // incremented.
                            if (mLicenseCounts[SWID] != -1)
                            {
                                mLicenseCounts[SWID] += release;
                            }

                            // Reaching zero removes the client's entry for this product, because
                            // the overload used here allows modification.
                            setClientUse(client, SWID, -release);

                            LoggerClient.Log.LogInformation(GetType(), "Release " + release + "license(s) for user " + client + " SWID:" + SWID + ". Total free: " + mLicenseCounts[SWID]);
                            
                            for (int i = 0; i < release; i++)
                            {
                                sendResult(client, SWID, mLicenses[SWID], Command.Release, Result.Success, tag);
                            }
                        }
                        else
                        {
                            LoggerClient.Log.LogInformation(GetType(), "Release license for user " + client + " SWID:" + SWID + ". Nothing to release!");

                            sendResult(client, SWID, null, Command.Release, Result.Fail, tag);
                        }

                    }
                    else
                    {
                        LoggerClient.Log.LogInformation(GetType(), "Release license for user " + client + " SWID:" + SWID + ". This client has no licenses reserved for this SWID!");

                        sendResult(client, SWID, null, Command.Release, Result.Fail, tag);
                    }
                }
                else
                {
                    LoggerClient.Log.LogInformation(GetType(), "Release license for user " + client + " SWID:" + SWID + ". No such license!");

                    sendResult(client, SWID, null, Command.Release, Result.NoSuchLicense, tag);
                }
            }
        }

        /// <summary>
        /// Linear membership test against SWIDs using ordinal string equality.
        /// </summary>
        private Boolean validateProductId(string productId)
        {
            foreach (string id in SWIDs)
            {
                if (productId.Equals(id))
                {
                    return true;
                }
            }

            return false;
        }

        
        /// <summary>
        /// Replies to ListSWIDs with one "id=free/total" entry per loaded product, joined by '|',
        /// where unlimited products show -1/-1. Trial licenses add "[T&lt;expiration&gt;]" after
        /// the id. Example: "A=3/10|B=-1/-1". With no products the list is empty.
        /// </summary>
        private void sendLicenses(IClient to, object tag)
        {
            string countInfo = "";

            lock (mLicenseCounts)
            {

                Dictionary<string, int>.KeyCollection.Enumerator enumerator = mLicenseCounts.Keys.GetEnumerator();

                while (enumerator.MoveNext())
                {

                    // Only products whose stored license id passes validateProductId are listed.
                    if (validateProductId(mLicenses[enumerator.Current].ProductId))
                    {

                        int total = mLicenses[enumerator.Current].AllowedUsers;
                        int count = mLicenseCounts[enumerator.Current];

                        if (!mLicenses[enumerator.Current].IsUserLimited)
                        {
                            total = -1;
                            count = -1;
                        }


                        countInfo += enumerator.Current;

                        if (mLicenses[enumerator.Current].IsTrial)
                        {
                            if (mLicenses[enumerator.Current].IsTrial)
                            {
                                countInfo += "[T#]".Replace("#", mLicenses[enumerator.Current].ExpirationDate.ToString());
                            }
                        }



                        countInfo += "=" + count + "/" + total + "|";
                    }
                }

                // Removes the trailing separator left after the last entry.
                countInfo = countInfo.Trim('|');
            }

            RawPacket packet = new RawPacket();
            packet.Add(new RawPacket.Property((int)RawPacket.TYPE.COMMAND, (int)Command.ListSWIDs));
            packet.Add(new RawPacket.Property((int)RawPacket.TYPE.SWID_LIST, countInfo));

             if (tag != null)
            {
                byte[] data = (tag as byte[]) ?? BinarySerializer.Serialize(tag);
                packet.Add(new RawPacket.Property((int)RawPacket.TYPE.TAG, data, 0, data.Length));
            }

            mExtIface.SendData(to.UniqueId, packet.Data, (int)packet.DataLen);

        }

        /// <summary>
        /// Builds a reply with the command, product id and result. The serialized License is added
        /// when one is given, and the tag when one is given: a byte[] tag as is, anything else
        /// serialized.
        /// </summary>
        private void sendResult(IClient to, String SWID, License license, Command command, Result result, object tag)
        {
            RawPacket packet = new RawPacket();

            packet.Add(new RawPacket.Property((int)RawPacket.TYPE.COMMAND, (int)command));
            packet.Add(new RawPacket.Property((int)RawPacket.TYPE.SWID, SWID));
            packet.Add(new RawPacket.Property((int)RawPacket.TYPE.RESULT, (int)result));
            
            if (license != null)
            {
                byte[] data = BinarySerializer.Serialize(license);
                packet.Add(new RawPacket.Property((int)RawPacket.TYPE.LICENSE, data, 0, data.Length));
            }

            if (tag != null)
            {
                byte[] data = (tag as byte[]) ?? BinarySerializer.Serialize(tag);
                packet.Add(new RawPacket.Property((int)RawPacket.TYPE.TAG, data, 0, data.Length));
            }

            mExtIface.SendData(to.UniqueId, packet.Data, (int)packet.DataLen);

        }


        /// <summary>
        /// Adds a trial license to both tables for each of three generated ids. The ids end in the
        /// entry assembly's major version as two digits; for example, version 7 gives the suffix
        /// "07". An id is skipped when getTrialLicense returns null.
        /// </summary>
        private void updateTrialLicenses(Dictionary<string, int> updated)
        {
            string SWID_SUFFIX = "";
            int MAJOR = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Major;

            SWID_SUFFIX = MAJOR.ToString("00");

            string[] trialSWIDs = { "S12" + SWID_SUFFIX, 
                                    "S07" + SWID_SUFFIX, 
                                    "S05" + SWID_SUFFIX 
                                  };

            foreach (string swid in trialSWIDs)
            {

                // All three ids use the same expiration date and seat count, since each call reads
                // the same details.
                License license = getTrialLicense(swid);

                if (license != null)
                {
                    updated.Add(swid, license.AllowedUsers);
                    mLicenses.Add(swid, license);
                }

            }
        }
        
        /// <summary>
        /// Builds a user-limited, time-limited trial License with LICENSE_COUNT seats. It returns
        /// null when the details can't be read or the trial is not active.
        /// </summary>
        private License getTrialLicense(string productId)
        {
            DateTime expiration;
            int count;

            // Example: with a stored date of today, the expiration is today plus 15 days. That is
            // no later than now plus 16 days and not in the past, so the trial is active. Once the
            // expiration has passed, or it lies more than 16 days ahead, the method returns null.
            if (!getTrialLicenseDetails(out count, out expiration))
            {
                return null;
            }

            // check if trial is active
            if (DateTime.Now.AddDays(ACTIVATION_WINDOW_DAYS + 1) < expiration || expiration < DateTime.Now)
            {
                //inactive
                return null;
            }



            License license = new License();
            license.IsTrial = true;
            license.AllowedUsers = count;
            license.ExpirationDate = expiration;
            

            license.IsTimeLimited = true;
            license.IsUserLimited = true;

            license.LicenseName = "PRIDELIO Study Trial License for 2 weeks";
            license.LicenseUser = "Trial Tutor";
            license.ProductCode = "TRIAL";
            license.ProductId = productId;
        
            return license;
        }


        /// <summary>
        /// True when at least one stored license is usable: not time-limited or not yet expired,
        /// and either not user-limited or allowing at least one user. The license handler calls
        /// this to decide whether trials are needed.
        /// </summary>
        private bool isAnyLicenseValid()
        {
            foreach (KeyValuePair<string, License> licCounts in mLicenses)
            {
                if (!licCounts.Value.IsTimeLimited || !(licCounts.Value.ExpirationDate < DateTime.Now))
                {
                    if (!licCounts.Value.IsUserLimited || licCounts.Value.AllowedUsers >= 1)
                    {
                        return true;
                    }
           
                }
            }

            return false;
        }

        /// <summary>
        /// Parses the date string returned by Crypto.DecryptTrialLicenseFromRegistry and adds
        /// ACTIVATION_WINDOW_DAYS to get the expiration. Any exception, including a parse failure,
        /// is logged and reported as false with zeroed outputs.
        /// </summary>
        private bool getTrialLicenseDetails(out int count, out DateTime expiration)
        {
            try
            {
                string activationDate = Crypto.DecryptTrialLicenseFromRegistry();
                expiration = DateTime.Parse(activationDate).AddDays(ACTIVATION_WINDOW_DAYS);

                count = LICENSE_COUNT;

                return true;
            }
            catch (Exception e)
            {
                LoggerClient.Log.LogError(GetType(), "UpdateTrialLicenses Exception occured: " + e.ToString());
                count = 0;
                expiration = default(DateTime);
            }

            return false;
        }



        /// <summary>
        /// Returns the field's array itself rather than a copy, so changes made by a caller affect
        /// validateProductId.
        /// </summary>
        public string[] GetSWIDs()
        {
            return SWIDs;
        }
    }
}
