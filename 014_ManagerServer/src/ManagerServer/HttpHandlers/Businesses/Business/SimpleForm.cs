namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// A form over plain data of type T that is not stored: its fields are posted by name, parsed
    /// into a T and handed to Post(T) (e.g. the choices of a report before it is shown).
    /// </summary>
    public abstract class SimpleForm<T> : Form where T : class, new()
    {
        protected abstract string Text { get; }

        internal override string GetTitle() => Text;

        /// <summary>Sets the values a new form starts with.</summary>
        protected virtual void PreGet(T o)
        {
        }

        protected abstract void Post(T form);

        /// <summary>Shows the knockout form with the values a new form starts with, posted as a plain form: Post(T) answers (its redirect).</summary>
        public sealed override void Get()
        {
            var o = new T();
            PreGet(o);
            WriteKnockoutForm(o, Key == null ? ManagerServer.Globalization.Strings.Create : ManagerServer.Globalization.Strings.Update);
        }

        public sealed override void Post() => Post(HttpFramework.Serialization.Parse<T>(Request.Form));
    }
}
