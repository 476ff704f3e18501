// Stand-in for the R2API mod library: item registration and the stat hook.
using RoR2;

namespace R2API
{
    public static class ItemAPI
    {
        private static int added;

        // Each new item takes the next free index.
        public static ItemIndex Add(ItemDef item) => (ItemIndex)added++;
    }

    public static class RecalculateStatsAPI
    {
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static event StatHookEventHandler GetStatCoefficients;

        internal static void Apply(CharacterBody body, StatHookEventArgs args) => GetStatCoefficients?.Invoke(body, args);

        public class StatHookEventArgs
        {
            public float damageMultAdd;
            public float moveSpeedMultAdd;
        }
    }
}
