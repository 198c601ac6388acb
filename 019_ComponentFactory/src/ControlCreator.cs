/*
 * Carries the component info, page generator and owning factory that a control needs for creating
 * and binding its view. InitCreator fills the info and generator; until it runs, both getters
 * return null.
 */
using ComponentInterface;

namespace ComponentFactory
{
    /// <summary>
    /// 提供创建视图和绑定所需的组件信息
    /// </summary>
    public class ControlCreator : IControlCreator
    {
        protected GroupUIInfo _mInfo;
        protected IBookPageGenerator mGenerator;
        protected IControlFactory mFactory;

        public GroupUIInfo GetControlInfo()
        {
            return _mInfo;
        }

        public IBookPageGenerator GetPageGenerator()
        {
            return mGenerator;
        }
        public ControlCreator(IControlFactory f)
        {
            mFactory = f;
        }


        //功   能：初始化
        //参   数：
        //-- info：组件配置信息
        public void InitCreator(GroupUIInfo info, IBookPageGenerator generator)
        {
            _mInfo = info;
            mGenerator = generator;
        }

        //功   能：获得支持的Action工厂
        public IActionFactory GetActionFactory()
        {
            // Fetched from BookPageFactory on each call rather than stored in a field.
            return BookPageFactory.GetActionFactory();
        }

        //功   能：获得关联工厂
        public IControlFactory GetControlFactory()
        {
            return mFactory;
        }

        //功   能：克隆一个该对象
        public IControlCreator clone()
        {
            // The new creator holds the same three references, so both creators share one info and
            // generator.
            return new ControlCreator(mFactory)
            {
                _mInfo = _mInfo,
                mGenerator = mGenerator
            };
        }
    }
}
