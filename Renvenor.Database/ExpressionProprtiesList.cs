using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Renvenor.Database
{
    /// <summary>
    /// Property selectors, each with the value FindBy matches it against.
    /// </summary>
    public class ExpressionProprtiesList<TEntity> : List<Tuple<Expression<Func<TEntity, object>>, object>>
    {
    }
}
