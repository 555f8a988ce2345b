using System;
using System.Linq;
using System.Linq.Expressions;
using MelvoZa.Data;
using NHibernate.Criterion;
using Expression = System.Linq.Expressions.Expression;

namespace MelvoZa.Services
{
    public class tempPageData
    {
        public int PageIndex { get; set; }
        public int Pagesize { get; set; }
        public int Total { get; set; }

        /// <summary>
        /// 搜索类型，2：逐条 3：合并
        /// </summary>
        public int compose { get; set; }
        /// <summary>
        /// 表名 
        /// </summary>
        public string tablname { get; set; }
        /// <summary>
        /// 缓存时间
        /// </summary>
        public DateTime cachetime { get; set; }
        public int EveryDayTimeId { get; set; }
        public string sqlwhere { get; set; }
    }
    /// <summary>
    /// 组建查询条件
    /// </summary>
    public static class PredicateBuilder
    {
        /// <summary>
        /// 之类传入TLinq.Expressions.Expression<TDelegate>为参数的方式主要是为了直接省略构造Expression<TDelegate>的部分，直接返回Lambda表达式对象
        /// </summary>
        public static Expression<Func<T, bool>> True<T>() { return f => true; }
      
        /// <summary>
        /// 与操作
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1,
                                                            Expression<Func<T, bool>> expr2)
        {
            // Rebinds expr2 to expr1's parameters through an Invoke node, so both halves share one
            // lambda parameter. Some LINQ providers cannot translate Invoke.
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            // Expression.AndAlso is the short-circuit logical AND, so the right side is only
            // evaluated when the left side is true.
            return Expression.Lambda<Func<T, bool>>
                  (Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
        }
    }
}
