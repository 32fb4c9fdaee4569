#!/usr/bin/env python3
# Stand-in for the balloon logger device on a serial port (the device cannot be had here).
# It makes a pseudo-terminal pair with Debian's socat: the host program opens LINK as its
# serial port, this script holds the other end. For every command line the host writes it
# prints "got <command>" on stdout, answers with the sentences of SENTENCES (NMEA lines, given
# by the caller) and then acknowledges the command with a PNLL150 sentence.
# Usage: balloonlogger.py LINK SENTENCES [SECONDS]   (stops by itself after SECONDS, default 30)
import os, subprocess, sys, time


def checksum(body):
    x = 0
    for ch in body.encode("latin-1"):
        x ^= ch
    return "%02X" % x


def main():
    link, sentences = sys.argv[1], sys.argv[2]
    seconds = float(sys.argv[3]) if len(sys.argv) > 3 else 30
    dev = link + ".dev"
    socat = subprocess.Popen(["socat", "pty,raw,echo=0,link=" + link, "pty,raw,echo=0,link=" + dev])
    try:
        end = time.time() + seconds
        while not (os.path.exists(link) and os.path.exists(dev)):
            if time.time() > end or socat.poll() is not None:
                sys.exit("socat did not make the pty pair")
            time.sleep(0.05)
        fd = os.open(dev, os.O_RDWR | os.O_NOCTTY | os.O_NONBLOCK)
        with open(sentences, "rb") as f:
            answer = f.read()
        print("ready", flush=True)
        buf = b""
        while time.time() < end:
            try:
                buf += os.read(fd, 256)
            except BlockingIOError:
                time.sleep(0.05)
                continue
            while b"\n" in buf:
                line, buf = buf.split(b"\n", 1)
                cmd = line.strip(b"\r").decode("latin-1")
                print("got " + cmd, flush=True)
                ack = "PNLL150,%s,1" % cmd
                os.write(fd, answer + ("$%s*%s\r\n" % (ack, checksum(ack))).encode("latin-1"))
    finally:
        socat.terminate()
        socat.wait()


if __name__ == "__main__":
    main()
