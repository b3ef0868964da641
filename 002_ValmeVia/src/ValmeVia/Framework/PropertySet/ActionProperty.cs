/*
 * Plain data record for one action's base hit and injury values plus DataMatch modifiers applied
 * after misses, after being hit and by hp. DataClear drops only the two hp arrays and leaves every
 * other field set.
 */
namespace ValmeVia.Framework.PropertySet
{
    public class ActionProperty
    {
        public int id;
        public int roleId;
        public int stallId;
        public int hitBase;
        public int injuryBase;
        public int injAfterMiss;
        public DataMatch impHitAfterMs;
        public DataMatch impInjAfterMs;
        public DataMatch impHitAfterBeHit;
        public DataMatch impInjAfteBeHit;
        public DataMatch[] hpImpHit;
        public DataMatch[] hpImpInj;
        public int sbThrow;

        public ActionProperty()
        {

        }

        public void DataClear()
        {
            this.hpImpHit = null;
            this.hpImpInj = null;
        }
    }
}
