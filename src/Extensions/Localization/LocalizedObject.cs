using System;

namespace AudioGame.Extensions.Localization
{
    /// <summary>
    /// One value passed as a localized string argument; the entry reads it as {0.Item1}.
    /// </summary>
    [Serializable]
    public class LocalizedObject<T1>
    {
        public T1 Item1;

        public LocalizedObject(T1 item1)
        {
            Item1 = item1;
        }
    }

    /// <summary>
    /// Two values passed as a localized string argument ({0.Item1}, {0.Item2}).
    /// </summary>
    [Serializable]
    public class LocalizedObject<T1, T2> : LocalizedObject<T1>
    {
        public T2 Item2;

        public LocalizedObject(T1 item1, T2 item2) : base(item1)
        {
            Item2 = item2;
        }
    }

    /// <summary>
    /// Four values passed as a localized string argument ({0.Item1} to {0.Item4}).
    /// </summary>
    [Serializable]
    public class LocalizedObject<T1, T2, T3, T4> : LocalizedObject<T1, T2>
    {
        public T3 Item3;
        public T4 Item4;

        public LocalizedObject(T1 item1, T2 item2, T3 item3, T4 item4) : base(item1, item2)
        {
            Item3 = item3;
            Item4 = item4;
        }
    }
}
