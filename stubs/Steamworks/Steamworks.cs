// Stand-in for Steamworks.NET (namespace Steamworks), the store's sign-in client: a user is signed in
// only when the host says so, the overlay opens on a host call, and remote storage is a host-set folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
    /// <summary>
    /// The client's state.
    /// </summary>
    public static class SteamManager
    {
        internal static readonly List<object> Callbacks = new List<object>();
        internal static uint AccountId;

        /// <summary>
        /// True while a user is signed in.
        /// </summary>
        public static bool Initialized { get; private set; }

        /// <summary>
        /// Host-side: signs in the user of an account id.
        /// </summary>
        public static void SignIn(uint accountId)
        {
            AccountId = accountId;
            Initialized = true;
        }

        /// <summary>
        /// Host-side: signs the user out and drops every callback.
        /// </summary>
        public static void SignOut()
        {
            Initialized = false;
            AccountId = 0;
            Callbacks.Clear();
        }

        /// <summary>
        /// Host-side: opens or closes the overlay of a signed-in user, telling the live callbacks.
        /// </summary>
        public static void SetOverlayOpen(bool open)
        {
            if (Initialized)
            {
                Callback<GameOverlayActivated_t>.Dispatch(new GameOverlayActivated_t { m_bActive = (byte)(open ? 1 : 0) });
            }
        }
    }

    /// <summary>
    /// The account number of a user.
    /// </summary>
    public struct AccountID_t
    {
        /// <summary>
        /// The number.
        /// </summary>
        public uint m_AccountID;

        /// <summary>
        /// The number as text.
        /// </summary>
        public override string ToString() => m_AccountID.ToString();
    }

    /// <summary>
    /// A 64-bit user id: public universe, individual account, desktop instance and the account number.
    /// </summary>
    public struct CSteamID
    {
        private readonly ulong steamId;

        internal CSteamID(uint accountId)
        {
            steamId = (1UL << 56) | (1UL << 52) | (1UL << 32) | accountId;
        }

        /// <summary>
        /// The account number: the id's low 32 bits.
        /// </summary>
        public AccountID_t GetAccountID() => new AccountID_t { m_AccountID = (uint)(steamId & uint.MaxValue) };
    }

    /// <summary>
    /// The signed-in user.
    /// </summary>
    public static class SteamUser
    {
        /// <summary>
        /// The signed-in user's id.
        /// </summary>
        public static CSteamID GetSteamID() => new CSteamID(SteamManager.AccountId);
    }

    /// <summary>
    /// Sent when the overlay opens (m_bActive 1) or closes (0).
    /// </summary>
    public struct GameOverlayActivated_t
    {
        /// <summary>
        /// 1 when opened, 0 when closed.
        /// </summary>
        public byte m_bActive;
    }

    /// <summary>
    /// A handler of the client's <typeparamref name="T"/> messages, live until sign-out.
    /// </summary>
    public sealed class Callback<T>
    {
        private readonly Action<T> handler;

        private Callback(Action<T> handler)
        {
            this.handler = handler;
        }

        /// <summary>
        /// Registers a handler.
        /// </summary>
        public static Callback<T> Create(Action<T> handler)
        {
            var callback = new Callback<T>(handler);
            SteamManager.Callbacks.Add(callback);
            return callback;
        }

        internal static void Dispatch(T message)
        {
            foreach (Callback<T> callback in SteamManager.Callbacks.OfType<Callback<T>>().ToList())
            {
                callback.handler(message);
            }
        }
    }

    /// <summary>
    /// The user's cloud files, kept in a host-set folder under their file names.
    /// </summary>
    public static class SteamRemoteStorage
    {
        /// <summary>
        /// Host-side: the folder holding the remote files; null for none.
        /// </summary>
        public static string Folder { get; set; }

        /// <summary>
        /// True if a signed-in user has a remote file of the path's file name.
        /// </summary>
        public static bool FileExists(string pchFile) =>
            SteamManager.Initialized && Folder != null && File.Exists(Path.Combine(Folder, Path.GetFileName(pchFile)));

        /// <summary>
        /// Deletes the remote file of the path's file name; false if there is none.
        /// </summary>
        public static bool FileDelete(string pchFile)
        {
            if (!FileExists(pchFile))
            {
                return false;
            }
            File.Delete(Path.Combine(Folder, Path.GetFileName(pchFile)));
            return true;
        }
    }
}
