/*
 * Declares what a bootloader link must offer: sending and receiving bytes as lists or arrays,
 * entering the bootloader, awaiting acknowledgement, setting a millisecond timeout, opening and
 * closing, and reporting maximum buffer size.
 */
using System.Collections.Generic;
namespace upgrade
{
    public interface IBootloaderConnection
    {
        bool sendData(List<byte> dataToSend);
        bool sendData(byte[] dataToSend, int dataSize);
        bool sendByte(byte byteToSend);
        List<byte> receiveDataAsList(int numBytesToReceive);
        byte[] receiveDataAsArray(int numBytesToReceive);
        byte receiveByte();
        bool bootloaderEntry(int num_attempts, bool sendPreamble);
        bool waitForAck();
        void setConnectionTimeout(int timeoutInMs);
        bool openConnection();
        void closeConnection();
        int getMaxBufferSize();
    }
}
