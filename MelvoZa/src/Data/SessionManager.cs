using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using MelvoZa.Api.Configuration;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Dialect;
using NHibernate.Driver.MySqlConnector;
using NHibernate.Mapping.ByCode;
using NHibernate.Tool.hbm2ddl;

namespace MelvoZa.Data
{
    /// <summary>
    /// Opens the NHibernate sessions of the data layer. Every class of namespace MelvoZa.Data.DataEntities is an
    /// entity mapped by convention (table = class name less "DataEntity"; id = the property marked [Key], generated
    /// by the database when it is a number, unless marked DatabaseGenerated(None)); the schema is created or brought up to date on the first use.
    /// </summary>
    public static class SessionManager
    {
        private const string EntityNamespace = "MelvoZa.Data.DataEntities";
        private static readonly object locker = new object();
        private static ISessionFactory sessionFactory;

        /// <summary>
        /// The MariaDB connection string: setting "ConnectionStrings:MelvoZa".
        /// </summary>
        public static string ConnectionString
        {
            get { return ConfigManager.Get("ConnectionStrings:MelvoZa"); }
        }

        public static ISessionFactory SessionFactory
        {
            get
            {
                if (sessionFactory == null)
                {
                    lock (locker)
                    {
                        if (sessionFactory == null)
                        {
                            Configuration configuration = BuildConfiguration();
                            new SchemaUpdate(configuration).Execute(false, true);
                            sessionFactory = configuration.BuildSessionFactory();
                        }
                    }
                }
                return sessionFactory;
            }
        }

        public static ISession OpenSession()
        {
            return SessionFactory.OpenSession();
        }

        private static Configuration BuildConfiguration()
        {
            var configuration = new Configuration();
            configuration.DataBaseIntegration(db =>
            {
                db.ConnectionString = ConnectionString;
                db.Dialect<MySQL57Dialect>();
                db.Driver<MySqlConnectorDriver>();
            });
            // The tables are looked up in the connection's database only, not in others the user can see.
            configuration.SetProperty(NHibernate.Cfg.Environment.DefaultSchema, new MySqlConnector.MySqlConnectionStringBuilder(ConnectionString).Database);

            var mapper = new ConventionModelMapper();
            mapper.IsEntity((type, declared) => type.Namespace == EntityNamespace);
            mapper.IsRootEntity((type, declared) => type.Namespace == EntityNamespace);
            mapper.IsPersistentId((member, declared) => member.GetCustomAttribute<KeyAttribute>() != null);
            mapper.IsPersistentProperty((member, declared) => member is PropertyInfo property && property.CanWrite && property.GetCustomAttribute<KeyAttribute>() == null);
            mapper.BeforeMapClass += (inspector, type, map) =>
            {
                map.Table(type.Name.EndsWith("DataEntity") ? type.Name.Substring(0, type.Name.Length - "DataEntity".Length) : type.Name);
                map.Lazy(false);
                PropertyInfo key = type.GetProperties().First(p => p.GetCustomAttribute<KeyAttribute>() != null);
                bool generated = (key.PropertyType == typeof(int) || key.PropertyType == typeof(long)) && key.GetCustomAttribute<DatabaseGeneratedAttribute>()?.DatabaseGeneratedOption != DatabaseGeneratedOption.None;
                map.Id(key, id => id.Generator(generated ? Generators.Native : Generators.Assigned));
            };
            mapper.BeforeMapProperty += (inspector, member, map) =>
            {
                var property = (PropertyInfo)member.LocalMember;
                if (property.PropertyType == typeof(string))
                {
                    var length = property.GetCustomAttribute<StringLengthAttribute>();
                    if (length != null && length.MaximumLength > 4000)
                    {
                        map.Type(NHibernateUtil.StringClob);
                        map.Length(length.MaximumLength);
                    }
                    else
                    {
                        map.Length(length?.MaximumLength ?? 500);
                    }
                }
            };
            Type[] entityTypes = typeof(SessionManager).Assembly.GetTypes().Where(t => t.Namespace == EntityNamespace && t.IsClass && !t.IsAbstract).ToArray();
            configuration.AddMapping(mapper.CompileMappingFor(entityTypes));
            return configuration;
        }
    }
}
