// Stand-in for MMHOOK_RoR2.dll, MonoMod's hooks on the game: each hook added wraps the method it finds, the last added outermost.
using System;

namespace On.RoR2
{
    public static class CharacterModel
    {
        public delegate void orig_Start(global::RoR2.CharacterModel self);

        public delegate void hook_Start(orig_Start orig, global::RoR2.CharacterModel self);

        public static event hook_Start Start;

        internal static void Run(orig_Start original, global::RoR2.CharacterModel self)
        {
            orig_Start call = original;
            foreach (hook_Start hook in Start?.GetInvocationList() ?? new Delegate[0])
            {
                orig_Start inner = call;
                call = model => hook(inner, model);
            }
            call(self);
        }
    }
}
