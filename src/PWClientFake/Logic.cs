/*
 * Wires the game-state pipeline. The constructor builds the state factory and parser for the given
 * mod, opens the pipe server and queues a Launching state before any file is read. It then
 * subscribes to the file reader, so each batch of state-file lines is parsed, logged and sent.
 * Each state is converted with a single start time and serialized to JSON. Helper restarts make
 * the pipe server wake early and re-check its connection.
 */
using System;
using Newtonsoft.Json;
using ParaworldData;

namespace PWClientFake
{
    class Logic : IDisposable
    {
        private readonly ParaworldStateFactory _stateFactory;
        private readonly ParaworldStateParser _parser;
        private readonly NamedPipeServer _nps;
        private readonly PWDiscordRestarter _pwdr;
        private readonly ParaworldDiscordFileReader _fileReader;
        /// <summary>
        /// Captured once, so every state sent measures elapsed time from the same origin.
        /// </summary>
        private readonly DateTime _timeGameStart = DateTime.UtcNow;

        public Logic(string mod, int procPwClient2Id, bool debugMode)
        { 
            _stateFactory = new ParaworldStateFactory(mod);
            _parser = new ParaworldStateParser(_stateFactory);

            _nps = new NamedPipeServer();
            
            SetState(_stateFactory.State(StateType.Launching));

            _fileReader = new ParaworldDiscordFileReader();
            _fileReader.StateChanged += OnStateUpdate;

            _pwdr = new PWDiscordRestarter(procPwClient2Id, debugMode);
            _pwdr.Restarted += _nps.CheckConnected;
        }

        private void OnStateUpdate(string[] lines)
        {
            var state = _parser.ParseState(lines);

            Console.WriteLine($"State changed: {state.Type}");
            
            SetState(state);
        }

        private void SetState(ParaworldState state) =>
            _nps.Send(JsonConvert.SerializeObject(state.CreateDiscordState(_timeGameStart)));

        public void Dispose()
        {
            _fileReader.Dispose();
            _nps.Dispose();
            _pwdr.Dispose();
        }
    }
}
