/*
 * Key-value configuration entity; its Validate does nothing, so any key and value pass.
 */
namespace IncuBird.Infrastructure
{
    public class SystemParameter : Base.EntityBase
    {
        public virtual string ParameterKey { get; set; }
        public virtual string ParameterValue { get; set; }

        public override void Validate()
        {
        }

    }
}
