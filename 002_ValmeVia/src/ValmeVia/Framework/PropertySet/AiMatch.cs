/*
 * Pair of integers, lvsAll and matchDelta, set together by the only constructor.
 */
namespace ValmeVia.Framework.PropertySet {
    public class AiMatch {
        public int lvsAll;
        public int matchDelta;

        public AiMatch(int lvs, int delta) {
            lvsAll = lvs;
            matchDelta = delta;
        }
    }
}
