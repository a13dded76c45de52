namespace norlatec.SetAccessControl {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 命令行参数分析器的实现方法部分.
    /// </summary>
    public class CmdLineArgsAnalyzer {
        #region Fields and Consts

        /// <summary>
        /// 存放命令行参数的字典
        /// </summary>
        private IDictionary<string, IList<string>> _args = new Dictionary<string, IList<string>>();

        #endregion

        #region Constructor

        /// <summary>
        /// 构造一个命令行参数分析器.
        /// </summary>
        /// <param name="args">命令行参数</param>
        public CmdLineArgsAnalyzer(string[] args) {
            // 当命令行未传入参数时, 直接返回.
            if (args == null || args.Length == 0) {
                return;
            }

            // Every stored key starts with '-', so this starting name never matches a key, and a
            // value given before any name reaches the throw below.
            string paramName = string.Empty;
            for (int i = 0; i < args.Length; i++) {
                IList<string> paramValues = null;
                // Any argument starting with a dash is taken as a name, so a value such as "-5"
                // starts a new option instead of being stored as a value.
                if (args[i].StartsWith("-")) {
                    paramName = args[i];
                    // 是参数名称, 如果当前_args中没有这个名称的记录的话, 那么就添加这个记录.
                    if (!_args.ContainsKey(paramName)) {
                        // A repeated name keeps its existing list, so values add up across
                        // repeats: "-a x -a y" gives "-a" the values x and y.
                        _args[paramName] = paramValues = new List<string>();
                    }
                } else {
                    // 不是参数名称，那么就是参数值
                    // 当不存在参数名称就直接存储参数值的时候, 那么就抛出例外, 因为必须要先存储参数名称.
                    if (!_args.ContainsKey(paramName)) {
                        throw new ArgumentException("传入的参数不符合规范,无法解析!");
                    }
                    // 取得参数名称对应的参数值(IList<string>的类型)
                    paramValues = _args[paramName];
                    // 将当前这个参数值加入到参数值列表里面, 这里请注意, 因为paramVluaes是一个IList<string>类型的引用(地址)
                    paramValues.Add(args[i]);
                }

            }
        }

        #endregion

        #region Properities

        /// <summary>
        /// 取得一个值,该值表示当前命令行参数对象里是否有参数.
        /// </summary>
        /// <value>当传入的命令行参数数组为null或者长度为0的时候, 返回true, 
        /// 否则返回false.</value>
        public bool IsEmpty {
            get {
                // Every argument either adds a key or makes the constructor throw, so this is true
                // only when no arguments were passed.
                return _args.Count == 0;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 判断当前命令行参数中是否包含指定参数名称的参数.
        /// </summary>
        /// <param name="paramName">参数名称(该参数名称必须是以'-'开头)</param>
        /// <returns>当参数中包含名称为<paramref name="paramName"/>
        /// 的参数的时候, 返回true, 
        /// 否则返回false.</returns>
        /// <exception cref="ArgumentException">当传入的参数名称为空串或者不是以'-'开头的时候.</exception>
        public bool HasParam(string paramName) {
            if (string.IsNullOrEmpty(paramName) || !paramName.StartsWith("-")) {
                throw new ArgumentException("参数格式非法,该参数需要以'-'开头.");
            }

            return _args.ContainsKey(paramName);
        }

        /// <summary>
        /// 取得命令行参数中指定名称对应的参数值.
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <returns>参数值</returns>
        public IList<string> GetParams(string paramName) {
            // Unlike HasParam, the name is not checked for a leading '-'; a name never given
            // returns null, and a null name makes the dictionary throw ArgumentNullException.
            if (!_args.ContainsKey(paramName)) {
                return null;
            }

            return _args[paramName];
        }

        /// <summary>
        /// 取得命令行参数中指定的名称对应的参数值, 当对应的参数值超过了1项的时候, 
        /// 抛出异常.
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <returns>返回对应的参数值(当参数名称对应的是一组参数值的时候, 抛出异常)</returns>
        /// <exception cref="ArgumentException">当参数名称对应的是一组参数值的时候.</exception>
        public string GetParam(string paramName) {
            if (!_args.ContainsKey(paramName)) {
                return null;
            }
            IList<string> param = _args[paramName];
            // A name with two or more values is refused here; callers wanting all values use
            // GetParams. A name given without a value has none to return.
            if (param.Count > 1) {
                throw new ArgumentException("该参数有多个参数内容项.");
            }
            return param.Count == 0 ? null : param[0];
        }

        #endregion
    }
}
