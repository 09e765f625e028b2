/*
 * Abstract base for simulator plugins: subclasses set lng, Lng exposes it, and a language switch
 * raises its change notification.
 */
namespace plcsim
{
    public abstract class PLCsimPlugin: PLCsimItem
    {
        protected LngInfo lng;

        public PLCsimPlugin(PLCsim Sim): base(Sim)
        {
        }

        public virtual void mergeResources(MainWnd wnd)
        {
        }

        public virtual void LanguageChanged()
        {
            OnPropertyChanged("Lng");
        }

        public LngInfo Lng
        {
            get
            {
                return lng;
            }
        }
    }
}
