using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Interface.Base;

namespace IxdeTro.Model.Internal;

/// <summary>
/// CipherValue, шифр блок данных
/// </summary>
public class CipherValue : IXmlSerializable
{
    private string _value;
    private Stream _stream;
    private Action _checkCancelAction;

    /// <summary>
    /// Конструктор
    /// </summary>
    public CipherValue()
    {
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="dataStream">Поток</param>
    /// <param name="tempFileHelper">Помощник для временных файлов, может быть null</param>
    /// <param name="logger">Логгер</param>
    /// <param name="cancellationToken">Токен отмены</param>
    internal CipherValue(Stream dataStream, TempFileHelper tempFileHelper, ICryptoLoggerAdapter logger, CancellationToken cancellationToken = default)
    {
        // Если нет помощника для временных файлов, то считываем все в строку
        if (tempFileHelper == null)
        {
            // Without a temp file helper the whole stream is read into memory and kept as a base64
            // string.
            byte[] data = StreamConverter.ReadToEnd(dataStream, logger, cancellationToken);
            _value = Convert.ToBase64String(data);
            return;
        }

        // The source is encoded from its start and its position is restored afterwards, so the
        // caller's read position does not change.
        long pos = dataStream.Position;

        dataStream.Position = 0;

        cancellationToken.Check(logger);

        // The temp stream holds base64 text rather than raw bytes; WriteXml writes it out as it
        // stands.
        _stream = tempFileHelper.MakeTempStream();
        CryptoStream cryptoStream = new(dataStream, new ToBase64Transform(), CryptoStreamMode.Read);
        cryptoStream.CopyTo(_stream);
        cryptoStream.Flush();

        _stream.Position = 0;
        dataStream.Position = pos;

        // Cancellation is kept as a callback so it can be checked later, during block-wise
        // writing.
        _checkCancelAction = new Action(() => cancellationToken.Check(logger));
    }

    /// <summary>
    /// Конвертирует в поток
    /// </summary>
    public Stream ToStream()
    {
        // In string mode the base64 is decoded back to bytes; in stream mode the temp stream is
        // returned as it is and is not rewound.
        if (_value != null)
        {
            return new MemoryStream(Convert.FromBase64String(_value));
        }

        return _stream;
    }

    /// <summary>
    /// Схема Xml
    /// </summary>
    public XmlSchema GetSchema()
    {
        return null;
    }

    /// <summary>
    /// Считывает из Xml в объект
    /// </summary>
    /// <param name="reader">Xml читатель</param>
    public void ReadXml(XmlReader reader)
    {
        // The helper and the cancel callback come from the reader's decorator; without the helper
        // the value is read as a plain string.
        var tempFileHelper = reader.GetDecoratorProperty<TempFileHelper>();

        // нет помощника по временным файлам - читаем значение как строку
        if (tempFileHelper == null)
        {
            _value = reader.ReadString();
            return;
        }

        _checkCancelAction = reader.GetDecoratorProperty<Action>();

        // переходим к следующему элементу
        reader.ReadStartElement();

        // создаем временный файл
        _stream = tempFileHelper.MakeTempStream();

        using var fromB64Transform = new FromBase64Transform(FromBase64TransformMode.IgnoreWhiteSpaces);

        // выделяем память для блоков
        byte[] transformBuffer = new byte[fromB64Transform.OutputBlockSize];
        // Each chunk is cut into 4-character base64 groups; a chunk whose length is not a multiple
        // of 4 carries its leftover to the next chunk, and the last chunk ends in a final block.
        char[] readBuffer = new char[32768];
        byte[] carry = Array.Empty<byte>();

        // читаем значение из base64строки в писатель потока
        int read = reader.ReadValueChunk(readBuffer, 0, readBuffer.Length);

        // Read-ahead: the next chunk is fetched before the current one is decoded, so the last
        // group is known.
        while (read > 0)
        {
            _checkCancelAction?.Invoke();

            // получаем блок
            byte[] chunk = Encoding.ASCII.GetBytes(readBuffer, 0, read);
            byte[] inputBlock = new byte[carry.Length + chunk.Length];
            Buffer.BlockCopy(carry, 0, inputBlock, 0, carry.Length);
            Buffer.BlockCopy(chunk, 0, inputBlock, carry.Length, chunk.Length);

            // читаем следующий блок
            read = reader.ReadValueChunk(readBuffer, 0, readBuffer.Length);

            // делаем крипто преобразования для блоков, кроме последнего
            int inputOffset = 0;
            // 4 characters decode to at most 3 bytes, for example "QUJD" gives 3 bytes and "QQ=="
            // gives 1.
            while (inputBlock.Length - inputOffset >= 4)
            {
                // последние 4 символа данных оставляем финальному блоку, чтобы учесть padding
                if (inputBlock.Length - inputOffset == 4 && read == 0)
                {
                    break;
                }

                int writeBytes = fromB64Transform.TransformBlock(inputBlock, inputOffset, 4, transformBuffer, 0);
                _stream.Write(transformBuffer, 0, writeBytes);

                inputOffset += 4;
            }

            // остаток неполной группы переносим в следующий блок
            if (read > 0)
            {
                carry = inputBlock[inputOffset..];
            }
            // запишем финальный блок
            else if (inputOffset < inputBlock.Length)
            {
                byte[] finalBlock = fromB64Transform.TransformFinalBlock(inputBlock, inputOffset, inputBlock.Length - inputOffset);
                _stream.Write(finalBlock, 0, finalBlock.Length);
            }
        }

        // The reader is moved past the end tag and the temp stream is rewound for ToStream.
        fromB64Transform.Clear();
        _stream.Position = 0;
        reader.Read();
    }

    /// <summary>
    /// Запись в Xml
    /// </summary>
    /// <param name="writer">Xml писатель</param>
    public void WriteXml(XmlWriter writer)
    {
        // значения записывается в случае, если помощник не был предоставлен
        if (_value != null)
        {
            writer.WriteString(_value);
            return;
        }

        // чтение и шифрация из потока. блочный.

        byte[] readBuffer = new byte[32768];
        int read;
        // The stream holds ASCII base64, so its bytes go into the XML unescaped through WriteRaw.
        while ((read = _stream.Read(readBuffer, 0, readBuffer.Length)) != 0)
        {
            _checkCancelAction?.Invoke();

            // ASCII -символы base64
            char[] writeBuffer = Encoding.ASCII.GetChars(readBuffer, 0, read);
            writer.WriteRaw(writeBuffer, 0, writeBuffer.Length);
        }
    }
}
