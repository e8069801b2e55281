using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using Telbenix.SystemData.Abstractions;

namespace Telbenix.SystemData.Support
{
    /// <summary>
    /// Реализует lazy для объектов, которые можно обновлять, обновление по времени
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class LazyWithLifeTime<T> where T : class
    {
        private readonly ILogger<LazyWithLifeTime<T>> _logger;
        private readonly IDataCollectorSettings _collectorSettings;
        private readonly Func<T> _generateFunc;
        
        private T _value;
        /// <summary>
        /// Meaningful only after the first generation; until then _value is null and GetValue
        /// regenerates anyway.
        /// </summary>
        private DateTime _lazyGeneratedAt;

        public LazyWithLifeTime(Func<T> generateFunc, ILogger<LazyWithLifeTime<T>> logger, IDataCollectorSettings collectorSettings)
        {
            _logger = logger;
            _generateFunc = generateFunc;
            _collectorSettings = collectorSettings;
        }

        /// <summary>
        /// Генерация возварта закешированного значения
        /// </summary>
        internal T Value => GetValue();

        /// <summary>
        /// Хрень для генерации 
        /// </summary>
        /// <param name="serviceProvider">Провайдер сервисов</param>
        /// <param name="generateMethod">Запрос получения значения</param>
        /// <returns>Сформированный объект с возможность вызова его Value и его генерации с учетом времени жизни</returns>
        internal static LazyWithLifeTime<T> Generate(IServiceProvider serviceProvider, Func<T> generateMethod) 
            => new LazyWithLifeTime<T>(generateMethod, 
                serviceProvider.GetRequiredService<ILogger<LazyWithLifeTime<T>>>(),
                serviceProvider.GetRequiredService<IDataCollectorSettings>());

        /// <summary>
        /// The timestamp is taken before invoking the generator, so the cache age includes
        /// generation time.
        /// </summary>
        private T GenerateValue()
        {
            _logger.LogTrace($@"Запрос на генерацию данных для типа {typeof(T)}, который использует кеш для получения данных");
            _lazyGeneratedAt = DateTime.Now;
            _value = _generateFunc.Invoke();
            return _value;
        }

        /// <summary>
        /// Not synchronized: concurrent callers can each run the generator. A generator returning
        /// null is re-run on every call.
        /// </summary>
        private T GetValue()
        {
            // если возврат пустой - то заново вызываем
            if (_value == null)
                return GenerateValue();

            // получаем разницу во времени
            var timeFromLastGenerate = Math.Abs((DateTime.Now - _lazyGeneratedAt).TotalSeconds);
            // Strictly greater: with InternalCacheTime of 60 s, a value aged exactly 60 s is still
            // returned from cache.
            if (timeFromLastGenerate > _collectorSettings.InternalCacheTime.TotalSeconds)
            {
                _logger.LogInformation(
                    $@"Обновляем данные об объекте типа [{typeof(T)}]. С момента прошлого запроса прошло [{timeFromLastGenerate}]");
                return GenerateValue();
            }

            _logger.LogTrace(
                $@"Данные для объекта обновлять не будем. С момента прошлого запроса прошло {timeFromLastGenerate}. В настройках выставлено обновление раз в [{_collectorSettings.InternalCacheTime}]");

            return _value;
        }
    }
}
